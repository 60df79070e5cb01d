#!/bin/bash
# Builds everything, starts the stand-in account server on 127.0.0.1:8470 (the address in
# src/servers.json) and runs the launcher under Mono with the user32 stand-in.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Launcher.sln
gcc -shared -fPIC -o stubs/user32/libuser32.dll.so stubs/user32/user32.c
mono stubs/AccountServer/bin/Debug/net48/AccountServer.exe 8470 stubs/AccountServer/package &
server=$!
trap 'kill $server' EXIT
LD_LIBRARY_PATH="$PWD/stubs/user32" mono src/bin/Debug/net48/Launcher.exe
