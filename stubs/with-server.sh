#!/usr/bin/env bash
# Starts the server stand-in (stubs/server.py) on 127.0.0.1, points http_proxy at it so that the
# fixed hosts in the code reach it, runs the given command and stops the server again.
set -u
here=$(cd "$(dirname "$0")" && pwd)
port=${JALRALOR_PORT:-8765}
python3 "$here/server.py" "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 100); do
  (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.1
done
export http_proxy="http://127.0.0.1:$port" HTTP_PROXY="http://127.0.0.1:$port"
"$@"
