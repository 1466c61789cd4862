#!/bin/bash
# Builds everything, starts the stand-in on 127.0.0.1:5080, runs the tests, then stops the stand-in.
set -e
cd "$(dirname "$0")"
dotnet build Security.slnx
rm -f stubs/PasswordResetApi/outbox.txt
dotnet stubs/PasswordResetApi/bin/Debug/net10.0/PasswordResetApi.dll --contentRoot "$PWD/stubs/PasswordResetApi" --urls http://127.0.0.1:5080 &
stub=$!
trap 'kill $stub' EXIT
for i in $(seq 60); do (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null && break; sleep 1; done
dotnet test --no-build tests/Security.Tests.csproj
