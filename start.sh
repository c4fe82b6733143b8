#!/usr/bin/env bash
# Starts the stand-in server (stubs/server) on 127.0.0.1, then the game pointed at it.
# Then type lines such as: username cashier1 / password secret1 / login (see README.md).
set -euo pipefail
cd "$(dirname "$0")"
export PORT="${PORT:-3000}"
[ -d stubs/server/node_modules ] || npm ci --prefix stubs/server --silent
node stubs/server/server.js > stubs/server/server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
url="http://127.0.0.1:$PORT"
AUTH_SERVICE="$url" CASHIER_SERVICE="$url" GAME_SOCKET="$url" dotnet run --project example
