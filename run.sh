#!/bin/bash
# Builds the answer sheet and serves it on http://127.0.0.1:8080/ until Ctrl-C, with the SQL Server
# stand-in keeping its tables in data/. "run.sh test" runs the tests against it instead.
set -e
cd "$(dirname "$0")"
trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
dotnet build src -v q --disable-build-servers
MONO_TRACE_LISTENER=Console.Error fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c nginx.conf -e stderr &
if [ "$1" = test ]; then
    dotnet test tests/Exam.Tests --disable-build-servers
else
    dotnet build stubs/SqlServer -v q --disable-build-servers
    mono stubs/SqlServer/bin/SqlServer.exe data
fi
