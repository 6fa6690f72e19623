#!/usr/bin/env bash
# Starts Debian's PostgreSQL on 127.0.0.1:5432 and creates the role and database that appsettings.json name.
set -euo pipefail
ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$ver main" || pg_createcluster "$ver" main >/dev/null
pg_ctlcluster "$ver" main start >/dev/null 2>&1 || pg_ctlcluster "$ver" main status >/dev/null
[ "$(su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='enterprise'\"")" = 1 ] ||
  su postgres -c "psql -qc \"CREATE ROLE enterprise LOGIN SUPERUSER PASSWORD 'enterprise'\""
[ "$(su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='enterprise'\"")" = 1 ] ||
  su postgres -c "psql -qc \"CREATE DATABASE enterprise OWNER enterprise\""
# SQL Server idioms that the code's queries use, made to work on PostgreSQL: a bit column compared
# with 1 or 0, LIKE on a number column, and ISNULL.
su postgres -c "psql -q -d enterprise" <<'SQL'
CREATE OR REPLACE FUNCTION mssql_bool_eq_int(boolean, integer) RETURNS boolean AS 'SELECT $1 = ($2 <> 0)' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION mssql_bool_ne_int(boolean, integer) RETURNS boolean AS 'SELECT $1 <> ($2 <> 0)' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION mssql_int_like(integer, text) RETURNS boolean AS 'SELECT $1::text LIKE $2' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION mssql_int_like(bigint, text) RETURNS boolean AS 'SELECT $1::text LIKE $2' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION mssql_int_like(numeric, text) RETURNS boolean AS 'SELECT $1::text LIKE $2' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;
DO $$ BEGIN CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = mssql_bool_eq_int, NEGATOR = <>); EXCEPTION WHEN duplicate_function THEN NULL; END $$;
DO $$ BEGIN CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = mssql_bool_ne_int, NEGATOR = =); EXCEPTION WHEN duplicate_function THEN NULL; END $$;
DO $$ BEGIN CREATE OPERATOR ~~ (LEFTARG = integer, RIGHTARG = text, FUNCTION = mssql_int_like); EXCEPTION WHEN duplicate_function THEN NULL; END $$;
DO $$ BEGIN CREATE OPERATOR ~~ (LEFTARG = bigint, RIGHTARG = text, FUNCTION = mssql_int_like); EXCEPTION WHEN duplicate_function THEN NULL; END $$;
DO $$ BEGIN CREATE OPERATOR ~~ (LEFTARG = numeric, RIGHTARG = text, FUNCTION = mssql_int_like); EXCEPTION WHEN duplicate_function THEN NULL; END $$;
SQL
