#!/bin/bash
# Builds the site and serves it at http://127.0.0.1:8080/ (nginx in front of Mono's FastCGI server).
cd "$(dirname "$0")"
dotnet build Security.csproj -nologo -v q || exit 1
mkdir -p obj
fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:9000 &
nginx -p . -c site.conf &
trap 'kill $(jobs -p)' EXIT
wait
