#!/bin/bash
# Prepares the helpdesk's mailbox, which the web app reads for new tickets (Web.config imap* settings):
# installs Debian's dovecot-imapd if needed, serves IMAP on 127.0.0.1:143 with plaintext login and Maildir,
# creates the local user helpdesk/helpdesk123, and starts dovecot (or reloads it when running). Run as root.
set -e

dpkg -s dovecot-imapd >/dev/null 2>&1 || {
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y dovecot-imapd
}

# A configuration of its own, apart from Debian's (whose SSL part wants a certificate).
conf=/etc/dovecot/minozo.conf
cat > $conf <<'EOF'
protocols = imap
listen = 127.0.0.1
disable_plaintext_auth = no
ssl = no
mail_location = maildir:~/Maildir
log_path = /var/log/dovecot-minozo.log
passdb {
  driver = pam
}
userdb {
  driver = passwd
}
EOF

id helpdesk >/dev/null 2>&1 || useradd -m -s /usr/sbin/nologin helpdesk
echo helpdesk:helpdesk123 | chpasswd

if [ -f /run/dovecot/master.pid ] && kill -0 "$(cat /run/dovecot/master.pid)" 2>/dev/null; then
  dovecot -c $conf reload
else
  dovecot -c $conf
fi
