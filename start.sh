#!/usr/bin/env bash
# Starts the program as it runs here: the API server stand-in on 127.0.0.1:5080, then the phone
# stand-in with the app pointed at it (OBRERO_API_URL). The phone reads its commands from stdin.
set -euo pipefail
cd "$(dirname "$0")"
port=${OBRERO_API_PORT:-5080}
dotnet build ObreRo.sln -nologo -v q >&2
dotnet run --no-build --project stubs/ApiServer -- --urls "http://127.0.0.1:$port" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
OBRERO_API_URL="http://127.0.0.1:$port/" dotnet run --no-build --project stubs/Phone
