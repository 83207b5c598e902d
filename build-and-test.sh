#!/usr/bin/env bash
# Builds every project of the solution and runs the xunit tests under Mono (windows under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build SMP2reader.sln -nologo -v q
export MONO_IOMAP=all
log=$(mktemp)
set +e
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/SMP2reader.Tests/bin/Debug/net48/SMP2reader.Tests.dll -noshadow 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
# xunit's summary line as the plain "N passed, N failed" line
awk '/Total:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Failed:") f = $(i+1); if ($i == "Skipped:") s = $(i+1) } }
     END { if (t != "") printf "%d passed, %d failed, %d skipped\n", t - f - s, f, s }' "$log"
rm -f "$log"
exit $rc
