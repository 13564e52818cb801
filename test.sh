#!/usr/bin/env bash
# Installs what is missing, builds everything and runs all tests (the README command; .ci/run calls it).
set -euo pipefail
cd "$(dirname "$0")"
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb)
command -v xauth >/dev/null || need+=(xauth)
if [ ${#need[@]} -gt 0 ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi
dotnet build RenneLia.sln -c Release
export MONO_IOMAP=all
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)
results=tests/RenneLia.Tests/bin/results.xml
status=0
xvfb-run -a mono "$runner/xunit.console.exe" tests/RenneLia.Tests/bin/Release/net48/RenneLia.Tests.dll -noshadow -parallel none -xml "$results" "$@" || status=$?
passed=$(grep -o 'passed="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
skipped=$(grep -o 'skipped="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
echo "tests: ${passed:-0} passed, ${failed:-0} failed, ${skipped:-0} skipped"
exit $status
