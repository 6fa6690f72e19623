#!/usr/bin/env bash
# Starts Debian's PostgreSQL on 127.0.0.1:5432 and creates the role and database that appsettings.json name.
set -euo pipefail
ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main >/dev/null
pg_ctlcluster "$ver" main start 2>/dev/null || pg_ctlcluster "$ver" main status >/dev/null
[ "$(su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='enterprise'\"")" = 1 ] ||
  su postgres -c "psql -qc \"CREATE ROLE enterprise LOGIN SUPERUSER PASSWORD 'enterprise'\""
[ "$(su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='enterprise'\"")" = 1 ] ||
  su postgres -c "psql -qc \"CREATE DATABASE enterprise OWNER enterprise\""
