#!/usr/bin/env bash
# Builds everything and starts the app on the stand-in phone; type commands at its prompt.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build TelsaRio.sln > /dev/null
dotnet run --no-build --project example -- "${1:-$(mktemp -d)}"
