#!/usr/bin/env bash
# Builds everything, then runs the tests against the PEM controller stand-in and an echoing line,
# each on a virtual serial line, with the pty shim loaded into the test process.
set -e
cd "$(dirname "$0")"
dotnet build PEMCSC.sln
lines=$(mktemp -d)
stubs/pem-line.sh "$lines/pem" &
pem_line=$!
trap 'kill $pem_line $echo_line; wait; rm -rf "$lines"' EXIT
while [ ! -e "$lines/pem" ]; do sleep 0.1; done
stubs/pem-line.sh "$lines/echo" -- cat &
echo_line=$!
while [ ! -e "$lines/echo" ]; do sleep 0.1; done
PEM_LINE=$lines/pem PEM_ECHO_LINE=$lines/echo LD_PRELOAD=$PWD/stubs/ptyshim/bin/libptyshim.so \
  dotnet test --no-build tests/PEMCSCControl.Tests --logger "console;verbosity=normal"
