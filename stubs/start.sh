#!/bin/bash
# The start: the stand-in server (stubs/Server) beside the player (stubs/Player), with
# UNITY_WEB_BASE pointing every web request at it. Run after `dotnet build Building.sln`:
#   bash stubs/start.sh [script.txt]
# The server listens on 127.0.0.1:$STANDIN_PORT (default 8080) and stops when the player ends.
here=$(dirname "$0")
port=${STANDIN_PORT:-8080}
mono "$here/Server/bin/Debug/net48/Server.exe" "$port" &
server=$!
trap 'kill $server' EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
UNITY_WEB_BASE="http://127.0.0.1:$port/" mono "$here/Player/bin/Debug/net48/Player.exe" "$@"
