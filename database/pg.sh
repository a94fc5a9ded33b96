#!/usr/bin/env bash
# The tests' PostgreSQL: database/pg.sh start|stop|load
# start: a server on 127.0.0.1:55432 with its data in .pgdata/ (git ignores it); load: (re)creates the database
# econtent from database/tables.sql then every other database/*.sql, and puts the package schemas in its search path.
set -euo pipefail
cd "$(dirname "$0")/.."
port=55432
data="$PWD/.pgdata"
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
psql() { PGOPTIONS="-c client_min_messages=warning" "$bin/psql" -h 127.0.0.1 -p $port -U postgres -v ON_ERROR_STOP=1 -q "$@"; }

case "$1" in
start)
    if [ ! -f "$data/PG_VERSION" ]; then
        mkdir -p "$data"
        if [ "$(id -u)" = 0 ]; then chown postgres "$data"; fi
        as_pg "$bin/initdb" -D "$data" -U postgres --auth=trust >/dev/null
    fi
    as_pg "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
        -o "-p $port -c listen_addresses=127.0.0.1 -c unix_socket_directories=''" start >/dev/null ;;
stop)
    as_pg "$bin/pg_ctl" -D "$data" -m fast -w stop >/dev/null ;;
load)
    psql -d postgres -c "drop database if exists econtent" -c "create database econtent"
    for f in database/tables.sql $(ls database/*.sql | grep -v '^database/tables.sql$'); do psql -d econtent -f "$f"; done
    psql -d econtent -c "do \$\$ begin execute 'alter database econtent set search_path = public, ' ||
        (select string_agg(nspname, ', ' order by nspname) from pg_namespace where nspname like 'p\_%'); end \$\$;" ;;
esac
