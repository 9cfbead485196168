#!/usr/bin/env bash
# Installs and starts what the tests need, runs every test, and ends with "N passed, N failed".
# The LDAP tests need an Active Directory: Samba's AD domain controller, provisioned into a
# temporary folder and started on 127.0.0.1 for this run only.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v samba >/dev/null || ! command -v ldapadd >/dev/null || ! command -v openssl >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y samba samba-ad-dc samba-ad-provision ldap-utils openssl
fi

dir=$(mktemp -d)
trap '[ -f "$dir/pid/samba.pid" ] && kill "$(cat "$dir/pid/samba.pid")" 2>/dev/null; sleep 1; rm -rf "$dir" || true' EXIT
admin='Adm1n!Pass'
samba-tool domain provision --realm=CORP.EXAMPLE --domain=CORP --server-role=dc --dns-backend=NONE --host-name=dc1 \
    --option="netbios name = DC1" --adminpass="$admin" --targetdir="$dir" --host-ip=127.0.0.1 >"$dir/provision.log" 2>&1 || { cat "$dir/provision.log"; exit 1; }
sed -i -e 's/^\tserver services = .*/\tserver services = ldap, cldap, kdc\n\tldap server require strong auth = no\n\tinterfaces = lo\n\tbind interfaces only = yes/' \
    -e "s|^\tlog file = .*|\tlog file = $dir/log.%m\n\tpid directory = $dir/pid|" "$dir/etc/smb.conf"
mkdir -p "$dir/pid"
conf=(-s "$dir/etc/smb.conf")
samba-tool user create alice 'Al1ce!Pass' "${conf[@]}" >/dev/null
samba-tool user create bob 'B0b!Pass' "${conf[@]}" >/dev/null
samba-tool group add Payments "${conf[@]}" >/dev/null
samba-tool group addmembers Payments alice "${conf[@]}" >/dev/null
samba "${conf[@]}" -D
for _ in $(seq 30); do
    ldapsearch -x -H ldap://127.0.0.1 -D 'CORP\Administrator' -w "$admin" -b '' -s base >/dev/null 2>&1 && break
    sleep 1
done
ldapadd -x -H ldap://127.0.0.1 -D 'CORP\Administrator' -w "$admin" >/dev/null <<'LDIF'
dn: CN=Sales\, East,CN=Users,DC=corp,DC=example
objectClass: group
sAMAccountName: sales-east
member: CN=alice,CN=Users,DC=corp,DC=example
LDIF

export Ldap__Server=127.0.0.1 Ldap__Port=389 Ldap__Domain=CORP Ldap__BaseDN='DC=corp,DC=example'
status=0
dotnet test Core.Shared.sln --logger "trx;LogFileName=results.trx" --results-directory "$dir/results" || status=$?
python3 - "$dir/results/results.trx" <<'PY'
import re, sys
try:
    text = open(sys.argv[1]).read()
    passed = int(re.search(r'<Counters [^>]*passed="(\d+)"', text).group(1))
    failed = int(re.search(r'<Counters [^>]*failed="(\d+)"', text).group(1))
except Exception:
    passed, failed = 0, 1
print(f"{passed} passed, {failed} failed")
PY
exit $status
