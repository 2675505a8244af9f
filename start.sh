#!/bin/bash
# Builds WebToolStarter, builds and serves the EasyWebTool stand-in (stubs/easywebtool) on 127.0.0.1,
# links the machine's java as jre/bin/java.exe beside the program and starts it there.
set -e
cd "$(dirname "$0")"
PORT="${PORT:-8000}"
OUT=src/bin/Debug/net48
dotnet build src/WebToolStarter.csproj
javac -d stubs/easywebtool/classes stubs/easywebtool/EasyWebTool.java
jar cf stubs/easywebtool/easywebtool.jar -C stubs/easywebtool/classes .
mkdir -p "$OUT/jre/bin"
ln -sf "$(readlink -f "$(command -v java)")" "$OUT/jre/bin/java.exe"
python3 -m http.server "$PORT" --bind 127.0.0.1 --directory stubs/easywebtool &
trap 'kill $!' EXIT
echo "JNLP URL: http://127.0.0.1:$PORT/launch.jnlp"
cd "$OUT"
mono WebToolStarter.exe
