#!/usr/bin/env bash
# The test command: MariaDB up with a fresh test database, the tests' config.xml, build, run tests.
set -euo pipefail
cd "$(dirname "$0")/.."
conn=$(DB_NAME=${DB_NAME:-classroom_test} FRESH=1 bash scripts/db.sh)
cat > tests/Raltador.Classroom.Tests/config.xml <<XML
<?xml version="1.0" encoding="utf-8"?>
<config>
  <DBConn>$conn</DBConn>
</config>
XML
dotnet build Raltador.Classroom.sln -nologo -v q
dotnet test tests/Raltador.Classroom.Tests/Raltador.Classroom.Tests.csproj --no-build -nologo -v q
