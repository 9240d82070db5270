#!/usr/bin/env bash
# Builds every project and runs the xunit tests under Mono (in a virtual X display: the code can open message boxes),
# with a fresh HOME, where Mono keeps the registry and the code its local XML file.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build DllDataMan.slnx -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
HOME="$(mktemp -d)" xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -parallel none -noshadow
