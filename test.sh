#!/bin/bash
# Builds everything in MinoZo.sln and runs the tests, installing and starting what they need:
# Mono and MariaDB from Debian, the database `minozo` (user minozo/minozo) with the schema in
# 003_MinoZo/src/App_Data, loaded anew on each run.
set -e
cd "$(dirname "$0")"

packages="mono-complete mariadb-server"
missing=""
for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start
fi
mysql -e "DROP DATABASE IF EXISTS minozo; CREATE DATABASE minozo CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'minozo'@'localhost' IDENTIFIED BY 'minozo';
  CREATE USER IF NOT EXISTS 'minozo'@'127.0.0.1' IDENTIFIED BY 'minozo';
  GRANT ALL ON minozo.* TO 'minozo'@'localhost'; GRANT ALL ON minozo.* TO 'minozo'@'127.0.0.1';"
for script in 003_MinoZo/src/App_Data/*.sql; do
  [ -e "$script" ] && mysql minozo < "$script"
done

dotnet build MinoZo.sln
dotnet test MinoZo.sln --no-build
