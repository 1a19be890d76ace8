#!/bin/bash
# Starts the example host in the work folder, under Xvfb when there is no display. Type its
# commands on standard input: show, setup, pause, resume, command C P1 P2, data C P,
# langskin LANG SKIN, close.
source "$(dirname "$0")/prepare.sh"
cd "$W"
if [ -z "$DISPLAY" ]; then
    exec "${XVFB[@]}" mono "$ROOT/example/bin/Debug/net48/ExampleHost.exe" "$@"
fi
exec mono "$ROOT/example/bin/Debug/net48/ExampleHost.exe" "$@"
