#!/usr/bin/env bash
# Shows the errors of the named src files when they are brought into the current build (a dev aid).
cd "$(dirname "$0")/.." && cp src/Drone.csproj /tmp/Drone.csproj.bak
for f in "$@"; do sed -i "\#<Compile Remove=\"$f\" />#d" src/Drone.csproj; done
dotnet build src/Drone.csproj --artifacts-path /tmp/art-try -v q -nologo 2>&1 | grep -E ' error ' | sed 's/ \[.*//;s#.*/src/##' | sort -u
cp /tmp/Drone.csproj.bak src/Drone.csproj
