#!/bin/sh
# Starts the web components configuration tool under Mono.
# The installer would have written each site's registry Location value (the name of its virtual
# directory in the web server, see stubs/IIS/metabase.xml); this script seeds both in Mono's
# registry store first, under the key paths the tool reads (taken from its source).
# Usage: 002_MMWebConfig/start.sh
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$HOME/.mono/registry}"
export MONO_IOMAP=all

# seed SOURCE LOCATION: writes LOCATION under the registry key named by m_regPath in SOURCE.
seed() {
	key=$(sed -n 's/.*m_regPath = @\{0,1\}"\(.*\)";.*/\1/p' "$ROOT/002_MMWebConfig/src/$1" \
		| sed 's/\\\\/\\/g; s/\\/\//g' | tr '[:upper:]' '[:lower:]')
	mkdir -p "$MONO_REGISTRY_PATH/LocalMachine/$key"
	printf '<values>\n<value name="Location"\ntype="string">%s</value>\n</values>\n' "$2" \
		> "$MONO_REGISTRY_PATH/LocalMachine/$key/values.xml"
}
seed ADMINWEBCONSOLE.CS MMWebConsole
seed SpamSelfMgmt.cs MMWebMail

EXE="$ROOT/002_MMWebConfig/bin/Debug/net48/MMWebConfig.exe"
[ -f "$EXE" ] || dotnet build "$ROOT/002_MMWebConfig/MMWebConfig.csproj"
if [ -n "$DISPLAY" ]; then
	exec mono "$EXE"
else
	exec xvfb-run -a -s "-screen 0 1024x768x24" mono "$EXE"
fi
