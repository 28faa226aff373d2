#!/usr/bin/env bash
# Installs what the programs and tests need from Debian when it is missing: Mono (with Windows
# Forms), libgdiplus, Xvfb and xauth.
set -euo pipefail
missing=()
for package in mono-devel libgdiplus xvfb xauth; do
    dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${missing[@]}"
fi
