#!/usr/bin/env bash
# Stand-in setup for the game's portal/server (stubs/GameServer): run once per machine, as root; idempotent.
# - points the client's host names at 127.0.0.1 in /etc/hosts;
# - makes a local certificate authority and a server certificate for those names (kept out of git, under
#   $GAMESERVER_CERT_DIR, default /var/lib/poker-standin: ca.crt, ca.key, server.crt, server.key);
# - trusts the authority through the system store (update-ca-certificates), which .NET's HttpClient reads.
set -euo pipefail

HOSTS=(www.garvotia.example pay2.garvotia.example poker-missions.example stats.analytics.example)
CERT_DIR="${GAMESERVER_CERT_DIR:-/var/lib/poker-standin}"
CA_NAME="poker-standin-ca"
SYSTEM_CA="/usr/local/share/ca-certificates/${CA_NAME}.crt"

say() { echo "setup.sh: $*"; }
fail() { echo "setup.sh: $*" >&2; exit 1; }

[ "$(id -u)" -eq 0 ] || fail "run as root (it writes /etc/hosts and the system certificate store)"

# 1. Host names -> 127.0.0.1
missing=()
for host in "${HOSTS[@]}"; do
	if ! awk -v h="$host" '$1 == "127.0.0.1" { for (i = 2; i <= NF; i++) if ($i == h) found = 1 } END { exit !found }' /etc/hosts; then
		missing+=("$host")
	fi
done
if [ "${#missing[@]}" -gt 0 ]; then
	line="127.0.0.1 ${missing[*]}"
	if ! { [ -z "$(tail -c 1 /etc/hosts)" ] || echo; echo "$line"; } >> /etc/hosts 2> /tmp/setup-hosts.err; then
		fail "cannot write /etc/hosts ($(cat /tmp/setup-hosts.err 2>/dev/null); read-only in this container?). Add this line by other means: $line"
	fi
	say "added to /etc/hosts: $line"
else
	say "/etc/hosts already names ${HOSTS[*]}"
fi

# 2. Tools
need=()
command -v openssl > /dev/null || need+=(openssl)
command -v update-ca-certificates > /dev/null || need+=(ca-certificates)
if [ "${#need[@]}" -gt 0 ]; then
	say "installing ${need[*]}"
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" > /dev/null
fi

# 3. Certificate authority and server certificate
mkdir -p "$CERT_DIR"
chmod 755 "$CERT_DIR"
if [ ! -s "$CERT_DIR/ca.key" ] || [ ! -s "$CERT_DIR/ca.crt" ]; then
	say "making the certificate authority in $CERT_DIR"
	openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 \
		-keyout "$CERT_DIR/ca.key" -out "$CERT_DIR/ca.crt" \
		-subj "/CN=Poker stand-in local CA" \
		-addext "basicConstraints=critical,CA:TRUE" \
		-addext "keyUsage=critical,keyCertSign,cRLSign" 2> /dev/null
	chmod 600 "$CERT_DIR/ca.key"
	rm -f "$CERT_DIR/server.crt"
fi

server_ok() {
	[ -s "$CERT_DIR/server.crt" ] && [ -s "$CERT_DIR/server.key" ] || return 1
	openssl verify -CAfile "$CERT_DIR/ca.crt" "$CERT_DIR/server.crt" > /dev/null 2>&1 || return 1
	openssl x509 -in "$CERT_DIR/server.crt" -noout -checkend 86400 > /dev/null || return 1
	local host
	for host in "${HOSTS[@]}"; do
		openssl x509 -in "$CERT_DIR/server.crt" -noout -checkhost "$host" | grep -q "does match" || return 1
	done
}

if ! server_ok; then
	say "making the server certificate for ${HOSTS[*]}"
	san="DNS:$(IFS=,; echo "${HOSTS[*]}" | sed 's/,/,DNS:/g'),IP:127.0.0.1"
	ext="$(mktemp)"
	printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\nsubjectAltName=%s\n' "$san" > "$ext"
	openssl req -newkey rsa:2048 -nodes -sha256 -keyout "$CERT_DIR/server.key" -out "$CERT_DIR/server.csr" \
		-subj "/CN=${HOSTS[0]}" 2> /dev/null
	openssl x509 -req -in "$CERT_DIR/server.csr" -CA "$CERT_DIR/ca.crt" -CAkey "$CERT_DIR/ca.key" -CAcreateserial \
		-days 825 -sha256 -extfile "$ext" -out "$CERT_DIR/server.crt" 2> /dev/null
	rm -f "$ext" "$CERT_DIR/server.csr"
	chmod 644 "$CERT_DIR/server.key" "$CERT_DIR/server.crt"
	server_ok || fail "the server certificate does not verify"
else
	say "server certificate in $CERT_DIR is valid"
fi

# 4. Trust the authority
if ! cmp -s "$CERT_DIR/ca.crt" "$SYSTEM_CA"; then
	mkdir -p "$(dirname "$SYSTEM_CA")"
	cp "$CERT_DIR/ca.crt" "$SYSTEM_CA"
	update-ca-certificates > /dev/null 2>&1 || fail "update-ca-certificates failed"
	say "certificate authority installed into the system store"
else
	say "certificate authority already trusted"
fi
say "done; start the server with: dotnet run --project stubs/GameServer"
