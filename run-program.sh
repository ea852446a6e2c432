#!/usr/bin/env bash
# Builds the console program, lays a fresh copy of 001_FileGDBProviderTest/data at
# run/C:/FileGDBProvider/data and runs the program in run/ under Mono. MONO_IOMAP=all lets the
# program's backslash paths (C:\FileGDBProvider\...) reach those files unchanged.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build 001_FileGDBProviderTest/FileGDBProviderTest.csproj -nologo -v quiet
rm -rf run
mkdir -p "run/C:/FileGDBProvider"
cp -r 001_FileGDBProviderTest/data "run/C:/FileGDBProvider/data"
cd run
MONO_IOMAP=all mono ../001_FileGDBProviderTest/bin/Debug/net48/FileGDBProviderTest.exe
