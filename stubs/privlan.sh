#!/usr/bin/env bash
# Runs a command on a private LAN in a new network namespace (needs root): loopback up, one adapter
# lan0 = 198.51.100.1/24 for the PC, every device address of stubs/Device/devices.txt on lo, and the
# device stand-in in the background, ended after the command. Nothing leaves the namespace.
# Usage: stubs/privlan.sh command [args...]   (the stand-in's lines go to $DEVICE_LOG, default stderr)
set -e
here=$(cd "$(dirname "$0")" && pwd)
exec unshare -n bash -s "$here" "$@" <<'INNER'
set -e
here=$1; shift
ip link set lo up
ip link add lan0 type veth peer name lan1
ip addr add 198.51.100.1/24 dev lan0
ip link set lan0 up
ip link set lan1 up
devices="$here/Device/bin/Debug/net48/devices.txt"
for a in $(awk '!/^#/ && NF { print $1 }' "$devices"); do ip addr add "$a/32" dev lo; done
mono "$here/Device/bin/Debug/net48/Device.exe" "$devices" >"${DEVICE_LOG:-/dev/stderr}" 2>&1 &
standin=$!
sleep 1
set +e
"$@"
rc=$?
kill "$standin"
exit $rc
INNER
