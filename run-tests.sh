#!/usr/bin/env bash
# Builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build TelsaRio.sln
dotnet test --no-build TelsaRio.sln
