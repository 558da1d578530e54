#!/usr/bin/env bash
# Stand-in for the product's Oracle server: Debian's MariaDB in its Oracle mode on 127.0.0.1,
# on a fresh data folder, one database for each Oracle schema. `start` loads the stand-in's own
# Oracle forms (oracle_forms.sql) and the product's schema (src/schema.sql); `stop` ends it.
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
DATA="${BACKOFFICE_DB_DIR:-/tmp/backoffice-db}"
PORT="${BACKOFFICE_DB_PORT:-3306}"
SOCK="$DATA/mysqld.sock"
SCHEMAS="valtalix init ledger rknet rknet8 itrk rkexchange tthpaytrans"
client() { mariadb --socket="$SOCK" -uroot "$@"; }

case "${1:-start}" in
start)
  if [ -S "$SOCK" ] && client -e 'SELECT 1' >/dev/null 2>&1; then "$0" stop; fi
  rm -rf "$DATA"; mkdir -p "$DATA/files"
  mariadb-install-db --no-defaults --datadir="$DATA/data" --auth-root-authentication-method=normal \
    --skip-test-db --lower-case-table-names=1 >"$DATA/install.log" 2>&1
  chown -R mysql:mysql "$DATA" 2>/dev/null || true
  mariadbd --no-defaults --user=mysql --datadir="$DATA/data" --socket="$SOCK" --pid-file="$DATA/mysqld.pid" \
    --bind-address=127.0.0.1 --port="$PORT" --sql-mode=ORACLE --lower-case-table-names=1 \
    --secure-file-priv="$DATA/files" --log-error="$DATA/error.log" 2>>"$DATA/error.log" &
  for _ in $(seq 1 60); do client -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.5; done
  # Each Oracle schema is a database, and each schema's user (password: its name) sees them all.
  for schema in $SCHEMAS; do
    client -e "CREATE DATABASE IF NOT EXISTS $schema; CREATE USER IF NOT EXISTS '$schema'@'%' IDENTIFIED BY '$schema';
      GRANT ALL ON *.* TO '$schema'@'%'; GRANT FILE ON *.* TO '$schema'@'%';"
    client "$schema" <"$HERE/oracle_forms.sql"
  done
  client <"$ROOT/src/schema.sql"
  echo "stand-in database on 127.0.0.1:$PORT, file area $DATA/files"
  ;;
stop)
  [ -f "$DATA/mysqld.pid" ] && kill "$(cat "$DATA/mysqld.pid")" 2>/dev/null || true
  for _ in $(seq 1 60); do [ -S "$SOCK" ] || break; sleep 0.5; done
  ;;
esac
