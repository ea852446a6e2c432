#!/usr/bin/env bash
# Builds the console program, lays a fresh copy of FileGDBProviderTest/data at
# run/C:/FileGDBProvider/data and runs the program in run/ under Mono. MONO_IOMAP=all lets the
# program's backslash paths (C:\FileGDBProvider\...) reach those files unchanged.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build FileGDBProviderTest/FileGDBProviderTest.csproj -nologo -v quiet
rm -rf run
mkdir -p "run/C:/FileGDBProvider"
cp -r FileGDBProviderTest/data "run/C:/FileGDBProvider/data"
cd run
MONO_IOMAP=all mono ../FileGDBProviderTest/bin/Debug/net48/FileGDBProviderTest.exe
