#!/bin/bash
# Builds the launcher, lays it out beside a copy of stubs/app and runs both jobs as a user would.
cd "$(dirname "$0")/.."
dir=$(mktemp -d) && trap 'rm -rf "$dir"' EXIT
dotnet build src -o "$dir" -v q -nologo || exit 1
cp -r stubs/app "$dir/" && dir=$(cd "$dir" && pwd -P)
passed=0 failed=0
check() { if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL %s\n--- expected\n%s\n--- got\n%s\n' "$1" "$3" "$2"; fi; }

# Job 1: every argument arrives unchanged, from the launcher's folder, without ELECTRON_RUN_AS_NODE.
out=$(cd / && ELECTRON_RUN_AS_NODE=1 mono "$dir/PortableLauncher.exe" 'a b' 'a\"b' 'C:\dir\' '' x; echo "exit=$?")
check start "$out" "$(printf '%s\n' "cwd=$dir" ELECTRON_RUN_AS_NODE= 'arg=a b' 'arg=a\"b' 'arg=C:\dir\' arg= arg=x exit=0)"

# Job 2: without the marker the launcher shows its box, starts nothing and exits 1 once it is closed.
rm "$dir/app/claudesavor-portable.json"
out=$(timeout 60 xvfb-run -a bash -c 'mono "$1/PortableLauncher.exe" x & xdotool search --sync --onlyvisible --name ClaudeSavor windowfocus --sync key Return >/dev/null; wait $!' - "$dir"; echo "exit=$?")
check incomplete "$out" exit=1

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
