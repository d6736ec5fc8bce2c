#!/usr/bin/env bash
# Runs a command where every host the app names is this machine. Call it inside a fresh network and
# mount namespace (unshare --net --mount): it brings lo up, maps every host of
# CloudConnection.Hosts to 127.0.0.1 in a private /etc/hosts, makes a self-signed certificate for
# them that the app trusts through SSL_CERT_FILE, starts the cloud and robot stand-ins with the
# arguments in $STANDINS, then runs the command and stops them.
set -euo pipefail
cd "$(dirname "$0")/.."
work=$(mktemp -d)
ip link set lo up
hosts=$(sed -n 's/^ *("\([^"]*\)", "[^"]*", 0x[0-9A-Fa-f]*),*$/\1/p' 003_TelsaRioCommon/src/Services/CloudConnection.cs)
{ echo "127.0.0.1 localhost"; for h in $hosts; do echo "127.0.0.1 $h"; done; } > "$work/hosts"
mount --bind "$work/hosts" /etc/hosts
san=$(for h in $hosts; do printf 'DNS:%s,' "$h"; done)
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj "/CN=cloud stand-in" -addext "subjectAltName=${san%,}" \
    -keyout "$work/key.pem" -out "$work/cert.pem" 2> /dev/null
export SSL_CERT_FILE="$work/cert.pem"
# $STANDINS is split as the shell splits words, so a quoted argument in it stays one.
eval "standin_args=($STANDINS)"
dotnet stubs/Cloud/bin/Debug/net10.0/Cloud.dll --cert "$work/cert.pem" --key "$work/key.pem" "${standin_args[@]}" > "$work/standins.log" 2>&1 &
standins=$!
trap 'kill $standins 2> /dev/null; rm -rf "$work"' EXIT
for _ in $(seq 100); do
    (exec 3<> /dev/tcp/127.0.0.1/443) 2> /dev/null && break
    kill -0 $standins || { cat "$work/standins.log"; exit 1; }
    sleep 0.2
done
"$@"
