#!/usr/bin/env bash
# Builds everything, then runs the tests on loopback with the cloud and robot stand-ins
# (stubs/loopback.sh). Robots T1 and T4 belong to owner@example.com, T3 to cloud@example.com and T5
# to gone@example.com once those accounts are made; T2 is factory-new, with Wi-Fi HomeWiFi around it.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build TelsaRio.sln
export STANDINS="--robot T1:Kitchen:owner@example.com --robot T2:Hall:new --robot T3:Attic:cloud@example.com --robot T4:Garage:owner@example.com --robot T5:Cellar:gone@example.com --wifi HomeWiFi"
unshare --net --mount stubs/loopback.sh dotnet test --no-build TelsaRio.sln
