#!/usr/bin/env bash
# Starts ThrottleStorage on FOLDER. The program scans the storage root "\", which under Mono on
# Linux is a file name in its working directory, so a new working folder links "\" to FOLDER.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "${1:?usage: ./run.sh FOLDER}" && pwd)
packages="mono-runtime libmono-system-windows-forms4.0-cil xvfb xauth"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $packages; }
exe=$here/src/bin/Debug/net48/ThrottleStorage.exe
[ -f "$exe" ] || dotnet build "$here/src"
work=$(mktemp -d)
ln -s "$root" "$work/\\"
cd "$work"
export PATH=$here/stubs:$PATH
if [ -n "${DISPLAY:-}" ]; then exec mono "$exe"; else exec xvfb-run -a -s "-screen 0 1024x768x24" mono "$exe"; fi
