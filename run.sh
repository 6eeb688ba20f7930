#!/usr/bin/env bash
# Builds DataAccess, starts a private PostgreSQL cluster and the SQL Server stand-in (loading db/),
# then runs the tests (bash run.sh test) or the example (bash run.sh example) under Mono, and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
what=${1:-test}
root=$PWD
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

dotnet build stubs/SqlServer/SqlServer.csproj -c Release -v q -nologo -clp:ErrorsOnly
if [ "$what" = example ]; then proj=example/Example.csproj; else proj=tests/DataAccess.Tests.csproj; fi
dotnet build "$proj" -c Release -v q -nologo -clp:ErrorsOnly
[ "$what" = example ] || dotnet build stubs/HeadOffice/HeadOffice.csproj -c Release -v q -nologo -clp:ErrorsOnly

free_port() { python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
pgbin=$(dirname "$(ls /usr/lib/postgresql/*/bin/initdb | sort -V | tail -1)")
work=$(mktemp -d)
chmod 755 "$work"
mkdir "$work/pg"
chown postgres "$work/pg"
pgport=$(free_port)
standin=""
headoffice=""
cleanup() {
  [ -n "$standin" ] && kill "$standin" 2>/dev/null || true
  [ -n "$headoffice" ] && kill "$headoffice" 2>/dev/null || true
  su postgres -c "$pgbin/pg_ctl -D $work/pg -m immediate stop" >/dev/null 2>&1 || true
  rm -rf "$work"
}
trap cleanup EXIT
su postgres -c "$pgbin/initdb -D $work/pg -U postgres -A trust --locale=C.UTF-8" >/dev/null
su postgres -c "$pgbin/pg_ctl -D $work/pg -o '-p $pgport -k $work/pg -c listen_addresses=127.0.0.1 -c fsync=off' -w -l $work/pg/log start" >/dev/null

port=$(free_port)
dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll "$port" \
  "Host=127.0.0.1;Port=$pgport;Username=postgres;Database=postgres" db > "$work/standin.log" 2>&1 &
standin=$!
for _ in $(seq 1 300); do
  grep -q READY "$work/standin.log" && break
  kill -0 "$standin" 2>/dev/null || { cat "$work/standin.log"; exit 1; }
  sleep 0.2
done

if [ "$what" = example ]; then
  bin=example/bin/Release/net48; exe=$bin/Example.exe
else
  bin=tests/bin/Release/net48; exe=$bin/DataAccess.Tests.dll
fi
sed -i "s/127\.0\.0\.1,[0-9]*/127.0.0.1,$port/" "$exe.config"
if [ "$what" = example ]; then
  LANG=en_GB.UTF-8 mono "$exe"
else
  # the head-office stand-in that DALHelper sends branch data to; the tests read its folder
  export HEADOFFICE_URL="net.tcp://127.0.0.1:$(free_port)/ConnectionService" HEADOFFICE_DIR="$work/ho"
  mono stubs/HeadOffice/bin/Release/net48/HeadOffice.exe "$HEADOFFICE_URL" "$HEADOFFICE_DIR" > "$work/headoffice.log" 2>&1 &
  headoffice=$!
  for _ in $(seq 1 100); do grep -q READY "$work/headoffice.log" && break; sleep 0.2; done
  set +e
  LANG=en_GB.UTF-8 mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe "$exe" -parallel none -xml "$work/results.xml" ${XUNIT_ARGS:-}
  status=$?
  set -e
  python3 - "$work/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
  exit $status
fi
