#!/usr/bin/env bash
# Builds the whole solution and runs the tests (the README's build-and-test command).
set -eu
cd "$(dirname "$0")"
dotnet build BraroLio.sln -nologo -v:q
bash ./start.sh --db
dotnet test tests/BraroLio.Tests/BraroLio.Tests.csproj --no-build -nologo
