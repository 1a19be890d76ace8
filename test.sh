#!/bin/bash
# Builds all projects and runs the tests under Mono and Xvfb, in the work folder.
source "$(dirname "$0")/prepare.sh"
cd "$W"
RUNNER="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
"${XVFB[@]}" mono "$RUNNER" "$ROOT/tests/bin/Debug/net48/HelloWorld.Tests.dll" -noappdomain | tee "$W/tests.log"
status=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\),.*/\1 \2 \3/p' "$W/tests.log" | tail -1 | while read -r total errors failed; do
    echo "$((total - failed)) passed, $((failed + errors)) failed"
done
exit $status
