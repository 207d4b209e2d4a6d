#!/usr/bin/env bash
# Builds every part and runs every test: net10.0 tests with dotnet test, part 001's net48 tests
# with xunit's console runner under Mono (installed from Debian's packages when missing).
set -uo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
  sudo=$( [ "$(id -u)" = 0 ] || echo sudo )
  $sudo apt-get update -qq && DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq mono-devel || exit 1
fi
dotnet build Security.sln || exit 1
status=0
for project in tests/003.NamedPipeSupport.Tests tests/007.LicensingClient.Tests tests/BuildLogic.Tests; do
  dotnet test "$project" --no-build || status=1
done
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/001.RemotingDBInterface.Tests/bin/Debug/net48/RemotingDBInterface.Tests.dll -noshadow || status=1
exit $status
