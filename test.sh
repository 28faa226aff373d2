#!/usr/bin/env bash
# Installs what is missing (Debian's Mono, libgdiplus, Xvfb), builds everything and runs all
# tests under Xvfb. Fails when the build or a test fails, when xunit's summary line is missing
# (Mono's libgdiplus can end a run early) or on a time-out.
set -euo pipefail
cd "$(dirname "$0")"

bash install-deps.sh

dotnet build Security.sln -nologo -v q

export MONO_IOMAP=all
# The tests set the IIS version in a registry of their own.
MONO_REGISTRY_PATH=$(mktemp -d)
export MONO_REGISTRY_PATH
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
status=0
xvfb-run -a timeout 1200 mono "$runner" tests/Security.Tests/bin/Debug/net48/Security.Tests.dll -parallel none 2>&1 | tee "$log" || status=$?
if ! grep -q "=== TEST EXECUTION SUMMARY ===" "$log"; then
    echo "xunit's summary line is missing: the test run did not finish" >&2
    exit 1
fi
total=$(sed -n 's/.*Total: \([0-9]*\).*/\1/p' "$log" | tail -1)
failed=$(sed -n 's/.*Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2/p' "$log" | tail -1 | awk '{print $1 + $2}')
echo "$((total - failed)) passed, $failed failed"
exit $status
