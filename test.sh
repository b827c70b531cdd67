#!/bin/bash
# Builds everything in MinoZo.sln and runs the tests, installing and starting what they need:
# Mono and MariaDB from Debian, the database `minozo` (user minozo/minozo) loaded anew from
# 003_MinoZo/src/App_Data (tools/db.sh); then starts the web app (start.sh)
# for the web tests, which drive it over HTTP.
set -e
cd "$(dirname "$0")"

packages="mono-complete mariadb-server"
missing=""
for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

bash tools/db.sh --reload
bash tools/ldap.sh

dotnet build MinoZo.sln
bash start.sh
dotnet test MinoZo.sln --no-build -m:1
