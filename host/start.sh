#!/usr/bin/env bash
# The start command: builds, starts the game server stand-in on 127.0.0.1, points the program at it
# (GAME_SERVER_URL) and runs the program's start. Arguments go to the host (--frames N, --after SECONDS).
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer/GameServer.csproj -v:q -nologo -clp:NoSummary
dotnet build host/Host.csproj -v:q -nologo -clp:NoSummary
port=${GAME_SERVER_PORT:-5080}
# The server says when it listens; a connection made while its listener starts can stop it, so none is tried.
out=$(mktemp)
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > >(tee "$out") &
server=$!
trap 'kill $server; rm -f "$out"' EXIT
for i in $(seq 100); do grep -q "^listening on " "$out" && break; sleep 0.1; done
# The connection check looks up INTERNET_CHECK_HOST (the code's default host otherwise): this machine.
GAME_SERVER_URL="http://127.0.0.1:$port/" INTERNET_CHECK_HOST=localhost dotnet host/bin/Debug/net10.0/Host.dll "$@"
