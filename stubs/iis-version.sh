#!/usr/bin/env bash
# Stand-in for an IIS installation's version key: writes HKLM\Software\Microsoft\InetStp
# MajorVersion/MinorVersion (DWORD) where Mono keeps its registry ($MONO_REGISTRY_PATH, else
# /etc/mono/registry), so that "IIS MAJOR.MINOR" is installed as far as the programs can tell.
# 001_part reads the same two values under the key and value names that its hidden strings give
# (StringTable placeholders): they are written there too.
# Usage: stubs/iis-version.sh MAJOR MINOR     (e.g. 7 5 for IIS 7.5, 6 0 for IIS 6.0)
set -euo pipefail
if [ $# -ne 2 ] || ! [[ $1 =~ ^[0-9]+$ && $2 =~ ^[0-9]+$ ]]; then
    echo "usage: $0 MAJOR MINOR" >&2
    exit 2
fi
root="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine"

write_key() { # dir major-name minor-name
    mkdir -p "$root/$1"
    cat > "$root/$1/values.xml" <<XML
<values>
<value name="$2"
type="int">$3</value>
<value name="$4"
type="int">$5</value>
</values>
XML
}

write_key software/microsoft/inetstp MajorVersion "$1" MinorVersion "$2"
write_key -1177858032 -1177853967 "$1" -1177853980 "$2"
echo "IIS $1.$2 set in $root"
