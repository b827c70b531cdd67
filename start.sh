#!/bin/bash
# Starts the MinoZo web app and prints its URL: prepares MariaDB (tools/db.sh: database, user, schema and seed
# if missing), builds the web project, installs the client-side libraries from npm, and runs
# fastcgi-mono-server4 behind nginx, both on 127.0.0.1. PORT (default 8080) and FASTCGI_PORT (9000) can be set.
# Logs and pid files go to MINOZO_RUN (default /tmp/minozo). A second run stops the first one's servers.
set -e
cd "$(dirname "$0")"
web="$(pwd)/003_MinoZo/src"
run="${MINOZO_RUN:-/tmp/minozo}"
port="${PORT:-8080}"
fcgi="${FASTCGI_PORT:-9000}"

missing=""
for p in mono-complete mono-fastcgi-server4 nginx-light; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

bash tools/db.sh
bash tools/mailbox.sh
dotnet build 003_MinoZo/src/Helpdesk.WebUI.csproj
(cd "$web" && npm install --no-audit --no-fund)

mkdir -p "$run" "$web/App_Data/Mail"
for server in fastcgi nginx; do
  if [ -f "$run/$server.pid" ]; then
    pid="$(cat "$run/$server.pid")"
    kill "$pid" 2>/dev/null || true
    # Wait until it has ended and let go of its port (a zombie nobody reaps counts as ended).
    while grep -qs '^State:[[:space:]]*[^Z]' "/proc/$pid/status"; do sleep 0.2; done
    rm -f "$run/$server.pid"
  fi
done

(cd "$web" && exec setsid fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:"$fcgi" \
   /logfile="$run/fastcgi-mono.log" /loglevels=Standard >"$run/fastcgi.out" 2>&1) &
echo $! > "$run/fastcgi.pid"
sed -e "s|@RUN@|$run|g" -e "s|@WEB@|$web|g" -e "s|@PORT@|$port|g" -e "s|@FASTCGI_PORT@|$fcgi|g" \
  tools/nginx.conf > "$run/nginx.conf"
nginx -c "$run/nginx.conf"

# The first request compiles the site; wait for the login page.
url="http://127.0.0.1:$port/"
for i in $(seq 1 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "${url}Account/Login" || true)
  [ "$code" = 200 ] && break
  sleep 1
done
if [ "$code" != 200 ]; then
  echo "The web app did not answer (HTTP $code); see $run/" >&2
  exit 1
fi
echo "MinoZo is running at $url"
