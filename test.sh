#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (with an X display for WinForms).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LcdSuite.sln -nologo -v quiet
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
export MONO_IOMAP=all
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" bin/Tests/Tests.dll "$@"
