#!/usr/bin/env bash
# Back end's stack: MariaDB with src/Database loaded, the SQL Server stand-in (stubs/SqlServer) and the
# HTTP stand-ins (stubs/Services). Usage: tools/stack.sh test | start
set -euo pipefail
cd "$(dirname "$0")/.."
root=$(pwd)
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
pids=()

install() {
  local missing=()
  command -v mariadbd >/dev/null 2>&1 || missing+=(mariadb-server)
  ldconfig -p | grep -q libgdiplus || missing+=(libgdiplus)
  if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
  fi
}

start_mariadb() {
  if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld 2>/dev/null || true
    mysqld_safe >/dev/null 2>&1 &
    started_mariadb=1
    for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
  fi
  for f in src/Database/*.sql; do mysql < "$f"; done
}

wait_port() { for _ in $(seq 60); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 1; done; return 1; }

start_standins() {
  dotnet build -v q -nologo stubs/SqlServer >/dev/null
  dotnet build -v q -nologo stubs/Services >/dev/null
  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll > /tmp/highrise-sqlserver.log 2>&1 &
  pids+=($!)
  dotnet stubs/Services/bin/Debug/net10.0/ServicesStandIn.dll > /tmp/highrise-services.log 2>&1 &
  pids+=($!)
  wait_port 1433
  wait_port 5071
}

stop() {
  for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done
  if [ "${started_mariadb:-0}" = 1 ]; then mysqladmin shutdown 2>/dev/null || true; fi
}

started_mariadb=0
install
trap stop EXIT
start_mariadb
start_standins
case "${1:-test}" in
  test) dotnet test tests/HighriseAPI.Tests --logger "console;verbosity=normal" 2>&1 | tee /tmp/highrise-test.log ;;
  # run from the checkout root: the log folder that Helpers/Logger.cs makes in the working folder stays out of src
  start) dotnet build -v q -nologo src >/dev/null && dotnet src/bin/Debug/net10.0/HighriseAPI.dll --contentRoot "$root/src" --urls http://127.0.0.1:5000 ;;
  *) echo "usage: tools/stack.sh test|start" >&2; exit 2 ;;
esac
