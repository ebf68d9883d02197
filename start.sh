#!/bin/bash
# Starts FF Player under Mono: start.sh [file|folder|list.m3u ...] [/a files] [/i files] [/remote] [/register] [/install]
# Does the Windows installer's part first: writes InstallPath (the build output, where Skins/ lies)
# into Mono's registry, and runs the program through a copy of the Mono runtime named FFPlayer.exe,
# so that the process looks like FF Player to SingleApplication, as on Windows.
here=$(cd "$(dirname "$0")" && pwd)
out=${FFPLAYER_OUT:-$here/bin/Debug/net48}
[ -f "$out/FFPlayer.exe" ] || { echo "build first: dotnet build FFPlayer.slnx" >&2; exit 1; }
mkdir -p "$out/runtime"
[ -x "$out/runtime/FFPlayer.exe" ] || cp "$(readlink -f "$(command -v mono)")" "$out/runtime/FFPlayer.exe"
reg=/etc/mono/registry/Users/.default/software/dranera/ffplayer
mkdir -p "$reg"
printf '<values>\n<value name="InstallPath" type="string">%s</value>\n</values>\n' "$out" > "$reg/values.xml"
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
	exec xvfb-run -a -s "-screen 0 1280x1024x24" "$out/runtime/FFPlayer.exe" "$out/FFPlayer.exe" "$@"
fi
exec "$out/runtime/FFPlayer.exe" "$out/FFPlayer.exe" "$@"
