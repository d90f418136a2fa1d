#!/usr/bin/env bash
# Builds the plug-in, the stand-in host and the tests, then runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests -v q --nologo
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/Tests.dll -noshadow
