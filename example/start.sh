#!/usr/bin/env bash
# Starts the stand-in server (unless one already serves the port) and the host; the host's settings are passed on (see README).
set -euo pipefail
cd "$(dirname "$0")/.."
stubs/InputSourceWin/build.sh
dotnet build Brainstorm.sln -c Release -v q -nologo >/dev/null
port="${BRAINSTORM_PORT:-5080}"
if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
  dotnet stubs/Server/bin/Release/net10.0/Server.dll --port "$port" &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  sleep 2
fi
dotnet example/bin/Release/net10.0/Host.dll --server "http://127.0.0.1:$port" "$@"
