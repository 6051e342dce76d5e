#!/usr/bin/env bash
# Starts the time server stand-in on 127.0.0.1, runs the game with http_proxy pointing at it
# (arguments and standard input passed on), then stops the stand-in.
set -e
here=$(cd "$(dirname "$0")" && pwd)
for project in Gallery.csproj stubs/TimeServer/TimeServer.csproj; do
  out=$(dotnet build "$here/$project" -v q -nologo) || { echo "$out" >&2; exit 1; }
done
port_file=$(mktemp)
dotnet "$here/stubs/TimeServer/bin/Debug/net10.0/TimeServer.dll" > "$port_file" &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$port_file"' EXIT
while [ ! -s "$port_file" ]; do sleep 0.1; done
http_proxy="http://127.0.0.1:$(head -1 "$port_file")" no_proxy= dotnet "$here/bin/Debug/net10.0/Gallery.dll" "$@"
