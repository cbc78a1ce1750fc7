#!/usr/bin/env bash
# Installs what is missing (Mono, MariaDB, Firebird 3), starts both servers on 127.0.0.1 without
# systemd, and makes fresh databases from the schema files beside the records. Safe to run twice.
set -euo pipefail
cd "$(dirname "$0")/.."
schema=src/RallaLin/database
fdb=/var/lib/firebird/3.0/data/rallalin.fdb

missing=""
for p in mono-runtime mono-devel mariadb-server firebird3.0-server; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  echo "firebird3.0-server shared/firebird/sysdba_password/first_install password masterkey" | debconf-set-selections
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# MySQL: MariaDB, with the table-name setting of MySQL on Windows.
if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  nohup mysqld_safe --lower-case-table-names=1 --bind-address=127.0.0.1 >/tmp/mysqld.out 2>&1 &
  for i in $(seq 1 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "DROP DATABASE IF EXISTS rallalin; CREATE DATABASE rallalin;
  CREATE USER IF NOT EXISTS 'rallalin'@'localhost' IDENTIFIED BY 'rallalin';
  GRANT ALL ON rallalin.* TO 'rallalin'@'localhost';"
mariadb rallalin < $schema/schema.mysql.sql

# Firebird: the server makes the database file, so the firebird user owns it.
/etc/init.d/firebird3.0 status >/dev/null 2>&1 || /etc/init.d/firebird3.0 start >/dev/null
for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
rm -f $fdb
{ echo "CREATE DATABASE 'localhost:$fdb' USER 'SYSDBA' PASSWORD 'masterkey' DEFAULT CHARACTER SET ISO8859_1;"
  cat $schema/schema.firebird.sql; } > /tmp/rallalin-firebird.sql
isql-fb -q -i /tmp/rallalin-firebird.sql
