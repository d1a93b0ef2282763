#!/usr/bin/env bash
# Builds and starts the game: puts the app store stand-in where the game looks for it and runs
# wolfpuff.exe under Mono, in a virtual display when there is none.
set -eu
cd "$(dirname "$0")"
dotnet build wolfpuff -nologo -v q
mkdir -p /Windows
cp stubs/marketplace/bin/Debug/net48/WMMarketplaceFullClient.exe /Windows/
cd wolfpuff/bin/Debug/net48
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then exec mono wolfpuff.exe; else exec xvfb-run -a -s "-screen 0 800x480x24" mono wolfpuff.exe; fi
