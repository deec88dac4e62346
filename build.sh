#!/usr/bin/env bash
# Builds every project of the solution and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build WeatherTyping.sln
dotnet test tests/Tests.csproj --no-build
