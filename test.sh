#!/usr/bin/env bash
# Builds and tests on a clean checkout: installs Mono and Xvfb if missing, starts PostgreSQL
# (SQL Server's stand-in) on localhost:5432 and loads Script/schema.sql into a new order_tm.
set -eu
cd "$(dirname "$0")"
as_root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
	as_root apt-get update -qq
	as_root env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel xvfb xauth >/dev/null
fi
if ! pg_isready -q -h localhost -p 5432; then
	db=/tmp/order_tm.pgdata
	[ -d $db ] || as_pg initdb -A trust -E UTF8 --locale=C -U postgres -D $db >/dev/null
	as_pg pg_ctl -D $db -l $db/server.log -o "-c listen_addresses=localhost -p 5432 -k /tmp" -w start >/dev/null
fi
psql -q -h localhost -U postgres -c "DROP DATABASE IF EXISTS order_tm" -c "CREATE DATABASE order_tm"
psql -q -h localhost -U postgres -d order_tm -v ON_ERROR_STOP=1 -f Script/schema.sql
MONO_IOMAP=all xvfb-run -a dotnet test tests
