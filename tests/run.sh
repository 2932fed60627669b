#!/usr/bin/env bash
# Builds the module, the stand-in host and the tests, runs the tests under Mono and prints
# "N passed, N failed". Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Syrofen.Water.PipeBreak.Tests.csproj -nologo -v q -clp:ErrorsOnly
out=bin/Debug/net48
export MONO_IOMAP=all
set +e
xvfb-run -a mono "$out/runner/xunit.console.exe" "$out/Syrofen.Water.PipeBreak.Tests.dll" -noappdomain -parallel none | tee /tmp/pipebreak-tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Total: [0-9]+" /tmp/pipebreak-tests.log | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit "$status"
