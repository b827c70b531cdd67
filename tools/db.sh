#!/bin/bash
# Prepares MariaDB for MinoZo: installs and starts it if needed, creates the database `minozo` and the
# user minozo/minozo, and loads 003_MinoZo/src/App_Data/*.sql in name order (schema, procedures, seed).
# With --reload the database is dropped and loaded anew; without it, an existing database is kept.
set -e
cd "$(dirname "$0")/.."

dpkg -s mariadb-server >/dev/null 2>&1 || {
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
}
if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start
fi

if [ "$1" != "--reload" ] && mysql -e "USE minozo" >/dev/null 2>&1 &&
   [ "$(mysql -N -e "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'minozo'")" != 0 ]; then
  exit 0
fi
mysql -e "DROP DATABASE IF EXISTS minozo; CREATE DATABASE minozo CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'minozo'@'localhost' IDENTIFIED BY 'minozo';
  CREATE USER IF NOT EXISTS 'minozo'@'127.0.0.1' IDENTIFIED BY 'minozo';
  GRANT ALL ON minozo.* TO 'minozo'@'localhost'; GRANT ALL ON minozo.* TO 'minozo'@'127.0.0.1';"
for script in 003_MinoZo/src/App_Data/*.sql; do
  [ -e "$script" ] && mysql minozo < "$script"
done
exit 0
