#!/usr/bin/env bash
# Stand-in for the serial cable to the PEM controller. Starts a virtual serial line at the path
# LINK and runs it until stopped: socat joins a pty to the PEM controller stand-in (arguments
# --freq HZ and --cal LOWER,UPPER go to it), or to COMMAND.
# The process that opens LINK needs LD_PRELOAD set to the pty shim that this builds.
# Usage: stubs/pem-line.sh LINK [--freq HZ] [--cal LOWER,UPPER] | stubs/pem-line.sh LINK -- COMMAND...
set -e
here=$(cd "$(dirname "$0")" && pwd)
link=$1
shift
shim=$here/ptyshim/bin/libptyshim.so
if [ ! "$shim" -nt "$here/ptyshim/ptyshim.c" ]; then
  mkdir -p "$here/ptyshim/bin"
  cc -shared -fPIC -o "$shim" "$here/ptyshim/ptyshim.c" -ldl
fi
if [ "$1" = "--" ]; then
  shift
  peer="$*"
else
  dll=$here/PemControllerStandIn/bin/Debug/net10.0/PemControllerStandIn.dll
  [ -f "$dll" ] || dotnet build "$here/PemControllerStandIn" -v q >&2
  peer="dotnet $dll $*"
fi
socat "pty,link=$link,raw,echo=0" "EXEC:'$peer'" &
socat_pid=$!
while [ ! -e "$link" ]; do sleep 0.1; done
# The line ends when the last user of the pty closes it, so one stays open while the line runs.
sleep infinity <"$link" &
holder_pid=$!
trap 'kill $holder_pid $socat_pid 2>/dev/null' EXIT
trap 'exit 0' INT TERM
echo "Line ready at $link; open it with LD_PRELOAD=$shim" >&2
wait $socat_pid
