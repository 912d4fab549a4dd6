#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (with an X display for WinForms).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LcdSuite.sln -nologo -v quiet
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
# The runner runs from the test folder, so that programs started in-process find their files there.
cp -r "$packages/xunit.runner.console/2.9.3/tools/net472/." bin/Tests/
export MONO_IOMAP=all
cd bin/Tests
xvfb-run -a mono xunit.console.exe Tests.dll -noappdomain "$@"
