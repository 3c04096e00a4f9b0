#!/usr/bin/env bash
# Builds the client and the stand-in game server, starts the server on 127.0.0.1 (port 7000, or $1), then the client.
# The server keeps this terminal: type its operator commands here, and quit to stop it.
# Without a display: xvfb-run -a -s "-screen 0 1280x800x24" bash run.sh
set -e
cd "$(dirname "$0")"
port=${1:-7000}
dotnet build src/Client.csproj -v q -nologo
dotnet build stubs/Server/Server.csproj -v q -nologo
sed -i "s/^Port=.*/Port=$port/" src/bin/Debug/net48/Config.ini
(sleep 2; cd src/bin/Debug/net48 && MONO_IOMAP=all mono Client.exe) &
exec mono stubs/Server/bin/Debug/net48/Server.exe "$port"
