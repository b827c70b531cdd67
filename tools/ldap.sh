#!/bin/bash
# The stand-in for the Active Directory: Debian's slapd on ldap://127.0.0.1/ (port 389) with the suffix
# dc=minozo,dc=local (cn=admin,dc=minozo,dc=local / minozo; anyone may read), the Active Directory attributes
# MinoZo reads (tools/ldap/ad.ldif) and a technician, a manager, a client and a contractor (tools/ldap/data.ldif).
# Installs slapd and ldap-utils when missing, then builds the directory afresh in MINOZO_LDAP
# (default /var/lib/minozo-ldap) and (re)starts its server. Runs as root.
set -e
cd "$(dirname "$0")"
ldif="$(pwd)/ldap"
dir="${MINOZO_LDAP:-/var/lib/minozo-ldap}"

if ! dpkg -s slapd ldap-utils >/dev/null 2>&1; then
  # Debian's own database is not wanted: the configuration below replaces it.
  echo "slapd slapd/no_configuration boolean true" | debconf-set-selections
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y slapd ldap-utils
fi

if [ -f "$dir/slapd.pid" ]; then
  pid="$(cat "$dir/slapd.pid")"
  kill "$pid" 2>/dev/null || true
  for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
fi

rm -rf "$dir/slapd.d" "$dir/data"
mkdir -p "$dir/slapd.d" "$dir/data"
sed -e "s|@LDAP@|$ldif|g" -e "s|@DIR@|$dir|g" "$ldif/config.ldif" > "$dir/config.ldif"
slapadd -q -n 0 -F "$dir/slapd.d" -l "$dir/config.ldif"
slapadd -q -n 1 -F "$dir/slapd.d" -l "$ldif/data.ldif"
chown -R openldap:openldap "$dir"

slapd -h ldap://127.0.0.1/ -F "$dir/slapd.d" -u openldap -g openldap
for i in $(seq 1 50); do
  ldapsearch -x -LLL -H ldap://127.0.0.1/ -b dc=minozo,dc=local -s base dn >/dev/null 2>&1 && break
  sleep 0.2
done
ldapsearch -x -LLL -H ldap://127.0.0.1/ -b dc=minozo,dc=local -s base dn >/dev/null
echo "The stand-in directory is at ldap://127.0.0.1/dc=minozo,dc=local"
