#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono in a virtual display.
set -eu
cd "$(dirname "$0")"
dotnet build Wolfpuff.Tests -nologo -v q
# the app store stand-in, where the game starts it
mkdir -p /Windows
cp stubs/marketplace/bin/Debug/net48/WMMarketplaceFullClient.exe /Windows/
export MONO_IOMAP=all
log=$(mktemp)
set +e
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	Wolfpuff.Tests/bin/Debug/net48/Wolfpuff.Tests.dll -noshadow -parallel none "$@" | tee "$log"
rc=${PIPESTATUS[0]}
awk '/Total:/ { gsub(",", ""); print $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed, " $9 " skipped" }' "$log"
rm -f "$log"
exit $rc
