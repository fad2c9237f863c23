#!/usr/bin/env bash
# Runs a command against the stand-ins: makes the pty pairs with socat, the module stand-in on the
# far end of one ("module") and nothing on the other ("silent"), builds the pty LD_PRELOAD library,
# starts the web API stand-in on 127.0.0.1 (both stand-ins as `dotnet build Bmb05106.sln` built
# them), runs the command with LD_PRELOAD, BMB_MODULE_PORT, BMB_SILENT_PORT and BMB_WEB_API set,
# and stops them all afterwards.
# Usage: bash stubs/run.sh COMMAND...   (after the build; needs socat, gcc, mono)
set -u
stubs=$(cd "$(dirname "$0")" && pwd)
dir=$(mktemp -d)
port=$((20000 + RANDOM % 20000))
trap 'kill $(jobs -p) 2>/dev/null; wait 2>/dev/null; rm -rf "$dir"' EXIT
gcc -shared -fPIC -o "$dir/ptyserial.so" "$stubs/ptyserial.c" -ldl || exit 1
bin=bin/Debug/net48
[ -e "$stubs/ModuleStub/$bin/ModuleStub.exe" ] && [ -e "$stubs/WebApiStub/$bin/WebApiStub.exe" ] || { echo "build first: dotnet build Bmb05106.sln"; exit 1; }
socat pty,raw,echo=0,link="$dir/module" EXEC:"mono $stubs/ModuleStub/$bin/ModuleStub.exe 705" &
socat pty,raw,echo=0,link="$dir/silent" pty,raw,echo=0,link="$dir/silent-far" &
mono "$stubs/WebApiStub/$bin/WebApiStub.exe" "$port" YOUR_APP_SECRET &
for _ in $(seq 50); do
  [ -e "$dir/module" ] && [ -e "$dir/silent" ] && (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.2
done
export BMB_MODULE_PORT="$dir/module" BMB_SILENT_PORT="$dir/silent" BMB_WEB_API="http://127.0.0.1:$port/bia/"
LD_PRELOAD="$dir/ptyserial.so" "$@"
