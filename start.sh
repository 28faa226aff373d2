#!/usr/bin/env bash
# Builds and starts one of the two programs on the stand-ins of stubs/ (under Xvfb when there is
# no display):  ./start.sh migration   or   ./start.sh fixpwd
#   IIS_STANDIN_DIR  folder of the stand-ins' applicationHost.config and adsi.xml (default
#                    ./standin); the program's example files are copied there when it has none.
#   IIS_VERSION      "MAJOR MINOR" of the IIS to put on this machine (default 7 5 the first time).
set -euo pipefail
cd "$(dirname "$0")"
case "${1:-}" in
    migration) program=001_part/bin/Debug/net48/MigrationTool.exe; example=001_part/example ;;
    fixpwd) program=002_FixPwd/bin/Debug/net48/FixPwd.exe; example=002_FixPwd/example ;;
    *) echo "usage: $0 migration|fixpwd" >&2; exit 2 ;;
esac
bash install-deps.sh
dotnet build Security.sln -nologo -v q >/dev/null

export IIS_STANDIN_DIR="${IIS_STANDIN_DIR:-$PWD/standin}"
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$IIS_STANDIN_DIR/registry}"
export MONO_IOMAP=all
mkdir -p "$IIS_STANDIN_DIR"
for file in applicationHost.config adsi.xml; do
    if [ -f "$example/$file" ] && [ ! -f "$IIS_STANDIN_DIR/$file" ]; then
        cp "$example/$file" "$IIS_STANDIN_DIR/"
    fi
done
if [ -n "${IIS_VERSION:-}" ] || [ ! -d "$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/inetstp" ]; then
    stubs/iis-version.sh ${IIS_VERSION:-7 5}
fi
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$program"
fi
exec xvfb-run -a mono "$program"
