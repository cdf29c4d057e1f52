#!/usr/bin/env bash
# Builds the add-in, the stand-ins and the tests, then
#   ./run.sh test    runs all tests (under Xvfb, with a new temporary HOME);
#   ./run.sh start   registers the add-in and starts the stand-in Outlook with it (HOME is .home/).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/ChangeSender.Tests -nologo -v q
# The add-in's backslash paths; HOME holds the app data (.config) and Mono's registry (.mono).
export MONO_IOMAP=all
case "${1:-}" in
  test)
    # The tests start the licence server stand-in on the port that http_proxy names.
    HOME=$(mktemp -d) http_proxy=http://127.0.0.1:18080 xvfb-run -a dotnet test tests/ChangeSender.Tests --no-build --blame-hang-timeout 5m --blame-hang-dump-type none ;;
  start)
    export HOME=$PWD/.home XDG_CONFIG_HOME=$PWD/.home/.config
    mkdir -p "$XDG_CONFIG_HOME/Microsoft/Signatures"
    cp -n samples/Signatures/*.htm "$XDG_CONFIG_HOME/Microsoft/Signatures/"
    mono bin/Outlook.exe /regserver bin/ChangeSender.dll
    # The licence server stand-in, reached as the proxy by the add-in's web requests.
    mono bin/LicenceServer.exe 18080 &
    trap 'kill $!' EXIT
    http_proxy=http://127.0.0.1:18080 mono bin/Outlook.exe samples/Inbox ;;
  *)
    echo "usage: $0 test|start" >&2
    exit 2 ;;
esac
