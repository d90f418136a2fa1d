#!/usr/bin/env bash
# Runs the stand-in host on the plug-in: ./start.sh [--points FILE] [--survey FOLDER], commands on standard input.
set -e
bin="$(cd "$(dirname "$0")" && pwd)/src/bin/Debug/net48"
[ -f "$bin/AeccSurveyAttributeImport.dll" ] || dotnet build "$bin/../../.." -v q --nologo >&2
exec xvfb-run -a mono "$bin/AutoCAD.exe" "$bin/AeccSurveyAttributeImport.dll" "$@"
