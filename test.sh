#!/usr/bin/env bash
# Builds the solution and runs every test, starting Xvfb first when no display is set. The serial
# link tests need the pty stand-in stubs/ptyioctl.so preloaded, and socat.
set -euo pipefail
cd "$(dirname "$0")"
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  xvfb=$!
  trap 'kill $xvfb 2>/dev/null || true' EXIT
  export DISPLAY=:99
  sleep 1
fi
gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
LD_PRELOAD="$PWD/stubs/ptyioctl.so" dotnet test SyneRex.slnx
