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
# Each test folder (namespace) runs in a mono process of its own: Mono's WinForms does not share
# one process between the window threads of different parts well. Arguments (xunit filters) run once.
# Mono now and then hangs unloading the tests' AppDomain after the last test, or its WinForms ends the
# process from a window thread: a run that leaves no results is timed out or ended, and made again.
dll=tests/RenneLia.Tests/bin/Release/net48/RenneLia.Tests.dll
out=tests/RenneLia.Tests/bin/results
rm -rf "$out" && mkdir -p "$out"
if [ $# -gt 0 ]; then
	groups=(all)
else
	groups=($(cd tests/RenneLia.Tests && ls -d */ | tr -d / | grep -vx -e bin -e obj))
fi
# One X server for all runs, started with -noreset: a server that resets when its last client ends
# (as under xvfb-run) drops the connections that open meanwhile, and a run or a service that the
# tests start could not open the display.
display=$(mktemp)
Xvfb -displayfd 3 -nolisten tcp -noreset -screen 0 1280x1024x24 3>"$display" 2>/dev/null &
xvfb=$!
trap 'kill $xvfb; rm -f "$display"' EXIT
until [ -s "$display" ]; do kill -0 $xvfb; sleep 0.1; done
export DISPLAY=:$(cat "$display")
status=0
for group in "${groups[@]}"; do
	if [ "$group" = all ]; then filter=("$@"); else filter=(-namespace "RenneLia.Tests.$group"); fi
	for attempt in 1 2 3; do
		rm -f "$out/$group.xml"
		rm -rf "$(dirname "$dll")/data"   # the settings folders of the tests (App.config)
		rc=0
		timeout -k 10 300 mono "$runner/xunit.console.exe" "$dll" -noshadow -parallel none -xml "$out/$group.xml" "${filter[@]}" || rc=$?
		[ -s "$out/$group.xml" ] && break
		echo "($group: the runner ended without results, exit code $rc; running it again)"
	done
	[ $rc -eq 0 ] || status=1
done
sum() { cat "$out"/*.xml 2>/dev/null | grep -o "<assembly [^>]*" | grep -o " $1=\"[0-9]*\"" | tr -dc '0-9\n' | awk '{n+=$1} END {print n+0}'; }
echo "tests: $(sum passed) passed, $(sum failed) failed, $(sum skipped) skipped"
exit $status
