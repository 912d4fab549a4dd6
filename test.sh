#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (with an X display for WinForms).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LcdSuite.sln -nologo -v quiet
# Native stand-ins for the display drivers' libraries (see README): one library under each Windows DLL's name.
mkdir -p bin/native
gcc -shared -fPIC -O2 -DN3900 -o bin/native/libn3900Native.so stubs/native/panels.c
gcc -shared -fPIC -O2 -DKS0108 -o bin/native/libks0108Native.so stubs/native/panels.c
for dll in winusb setupapi hid kernel32 user32; do
    gcc -shared -fPIC -O2 -o bin/native/lib$dll.so stubs/native/winapi.c
done
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
# The runner runs from the test folder, so that programs started in-process find their files there.
cp -r "$packages/xunit.runner.console/2.9.3/tools/net472/." bin/Tests/
export MONO_IOMAP=all
export LD_LIBRARY_PATH="$PWD/bin/native${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
cd bin/Tests
xvfb-run -a mono xunit.console.exe Tests.dll -noappdomain "$@"
