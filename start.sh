#!/usr/bin/env bash
# Starts the game: builds, starts the server stand-in on 127.0.0.1 (TCP 8777, HTTP 8780) and runs the player
# against it with http_proxy pointing at the server, the user taking the guest login on first launch.
# Usage: ./start.sh [seconds]   (without seconds it runs until the game quits or Ctrl+C)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DDay.sln -nologo -v q
data="${DDAY_PLAY_DATA:-$PWD/.play}"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --data "$data/server" --tcp-port 8777 --http-port 8780 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8780) 2>/dev/null; do sleep 0.2; done
DDAY_DATA="$data/client" http_proxy=http://127.0.0.1:8780 no_proxy= \
    dotnet player/bin/Debug/net10.0/DDay.Player.dll ${1:+"$1"} --guest
