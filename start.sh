#!/usr/bin/env bash
# Builds everything and starts the app on the stand-in phone, on loopback with the cloud and robot
# stand-ins (stubs/loopback.sh): robot Kitchen belongs to me@example.com once that account is made;
# dev@example.com is a developer and owns robot Study.
# Hall is factory-new, with the home Wi-Fi HomeWiFi around it.
# The data folder keeps the phone's preferences and the cloud's accounts, so starting again with it
# keeps the account signed in. With FIRMWARE=VERSION set, the cloud offers that firmware version.
# Type commands at its prompt.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build TelsaRio.sln > /dev/null
data=${1:-$(mktemp -d)}
# The phone's settings: robot discovery goes to this machine, not to the network's addresses.
mkdir -p "$data/shared_prefs"
[ -f "$data/shared_prefs/threedvision.json" ] ||
    echo '{"broadcastaddress":"127.0.0.1","robotapaddress":"127.0.0.1"}' > "$data/shared_prefs/threedvision.json"
export STANDINS="--data '$data' --robot 1001:Kitchen:me@example.com:InteractiveMap,CustomPlay,PowerLevels,PowerZones --robot 2002:Hall:new --robot 3003:Study:dev@example.com --developer dev@example.com --push-category 'offers:Offers:News and offers' --push-category 'robot:Robot:When the robot needs you' --wifi HomeWiFi"
[ -z "${FIRMWARE:-}" ] ||
    STANDINS+=" --firmware $FIRMWARE --firmware-note 'Cleans closer to walls' --firmware-note 'Finds its charger faster'"
unshare --net --mount stubs/loopback.sh dotnet run --no-build --project example -- "$data"
