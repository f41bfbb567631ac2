#!/usr/bin/env bash
# Builds and starts the dyno program with the dyno box stand-in linked at /tmp/dynobox1 (the
# dynoPort1 of DynoHost.exe.config), fed from box-sample.txt, and the VM167 card's stand-in reading
# vm167-inputs.txt and writing /tmp/vm167-outputs.txt, and the KMTronic relay board's stand-in at
# /tmp/kmtronic; under Xvfb where there is no display.
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
make -C "$root/stubs" >/dev/null
dotnet build "$root/examples/DynoHost/DynoHost.csproj" -v q -nologo
"$root/stubs/out/dynobox" /tmp/dynobox1 "$root/examples/DynoHost/box-sample.txt" 100 &
box=$!
"$root/stubs/out/kmtronic" /tmp/kmtronic &
trap 'kill $box $!' EXIT
cd "$root/examples/DynoHost/bin/Debug/net48"
export LD_PRELOAD="$root/stubs/out/libptymodem.so" MONO_IOMAP=all
export VM167_ANALOG_FILE="${VM167_ANALOG_FILE:-$root/examples/DynoHost/vm167-inputs.txt}" VM167_DIGITAL_FILE="${VM167_DIGITAL_FILE:-/tmp/vm167-outputs.txt}"
if [ -n "${DISPLAY:-}" ]; then mono DynoHost.exe; else xvfb-run -a mono DynoHost.exe; fi
