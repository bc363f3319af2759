#!/usr/bin/env python3
"""Finds the src files that compile: builds src with every file, leaves out each file that reports an error,
and repeats until the build is clean; then writes the left-out list into src/Drone.csproj.
Run from the project root: python3 .ci/fixpoint.py"""
import re, subprocess, sys

PROJ = "src/Drone.csproj"
ART = "/tmp/art-fixpoint"

def build(removed):
    items = "".join(f'<Compile Remove="{f}" />' for f in sorted(removed))
    text = open(PROJ).read()
    text = re.sub(r"(<ItemGroup Condition=\"'\$\(All\)' != 'true'\">)(.*?)(</ItemGroup>)",
                  lambda m: m.group(1) + "\n" + "".join(f'    <Compile Remove="{f}" />\n' for f in sorted(removed)) + "  " + m.group(3),
                  text, flags=re.S)
    open(PROJ, "w").write(text)
    out = subprocess.run(["dotnet", "build", PROJ, "--artifacts-path", ART, "-v", "q", "-nologo"],
                         capture_output=True, text=True).stdout
    bad = set()
    for m in re.finditer(r"^(/\S+?\.cs)\(\d+,\d+\): error", out, re.M):
        path = m.group(1)
        if "/src/" not in path:
            print("error outside src:", path); print(out[-3000:]); sys.exit(1)
        bad.add(path.split("/src/", 1)[1])
    return bad

removed = set(sys.argv[1:])
while True:
    bad = build(removed)
    print(f"{len(removed)} left out, {len(bad)} more with errors", flush=True)
    if not bad:
        break
    removed |= bad
