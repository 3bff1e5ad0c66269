#!/usr/bin/env bash
# Builds ThrottleStorage and its tests, then runs the tests under Mono and Xvfb. Installs Debian's
# Mono (with its WinForms library and the facades that xunit needs) and Xvfb when they are missing.
set -eo pipefail
cd "$(dirname "$0")"
packages="mono-devel libmono-system-windows-forms4.0-cil xvfb xauth"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $packages; }
dotnet build tests
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
xvfb-run -a -s "-screen 0 1024x768x24" mono "$runner" tests/bin/Debug/net48/ThrottleStorage.Tests.dll |
	awk '{print} /Total: /{gsub(/,/, ""); t=$3; f=$5+$7; s=$9} END {if (t != "") print "tests: " t-f-s " passed, " f " failed, " s " skipped"}'
