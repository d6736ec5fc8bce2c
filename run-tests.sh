#!/usr/bin/env bash
# Builds everything, then runs the tests on loopback with the cloud and robot stand-ins
# (stubs/loopback.sh). Robots T1 and T4 belong to owner@example.com, T3 to cloud@example.com, T5
# to gone@example.com, T6 to settings@example.com, T7 to firmware@example.com, T12 to
# history@example.com and T14 (which makes maps) to maps@example.com once those accounts are made; T2 is factory-new, with Wi-Fi HomeWiFi around it. T7 runs firmware 0.9.0, and
# the cloud offers 1.0.0, which the others run. dev@example.com is a developer and owns D1.
# schedule@example.com owns T15, a robot without maps; zones@example.com owns T16, which has maps,
# custom cleaning, power levels and power per zone; nomaps@example.com owns T17, which can make maps
# and clean chosen zones but is never sent cleaning, so it has no map.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build TelsaRio.sln
export STANDINS="--robot T1:Kitchen:owner@example.com --robot T2:Hall:new --robot T3:Attic:cloud@example.com --robot T4:Garage:owner@example.com --robot T5:Cellar:gone@example.com --robot T6:Study:settings@example.com --robot T7:Porch:firmware@example.com::0.9.0 --robot T12:Office:history@example.com --robot T14:Pantry:maps@example.com:InteractiveMap --robot T15:Loft:schedule@example.com --robot T16:Larder:zones@example.com:InteractiveMap,CustomPlay,PowerLevels,PowerZones --robot T17:Shed:nomaps@example.com:InteractiveMap,CustomPlay --robot D1:Lab:dev@example.com --developer dev@example.com --firmware 1.0.0 --firmware-note 'Docks faster' --push-category 'offers:Offers:News and offers' --push-category 'robot:Robot:When the robot needs you' --wifi HomeWiFi"
unshare --net --mount stubs/loopback.sh dotnet test --no-build TelsaRio.sln
