#!/usr/bin/env bash
# Starts the server on this machine: MariaDB with the database `classroom` (loaded from
# db/schema.sql when missing), the outside platform stand-in on 127.0.0.1:18090, and the SOA host
# stand-in with the plug-in on http://127.0.0.1:1236/ (its working folder is its output folder).
set -euo pipefail
cd "$(dirname "$0")/.."
DB_NAME=classroom bash scripts/db.sh >/dev/null
dotnet build stubs/SoaHost/SoaHost.csproj -nologo -v q
dotnet build stubs/ExternalPlatform/ExternalPlatform.csproj -nologo -v q
dotnet stubs/ExternalPlatform/bin/Debug/net10.0/ExternalPlatform.dll &
platform=$!
trap 'kill $platform 2>/dev/null' EXIT
cd stubs/SoaHost/bin/Debug/net10.0
dotnet SoaHost.dll
