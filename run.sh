#!/usr/bin/env bash
# Builds GARRETRA and starts it under Mono: ./run.sh [files...]
# Runs from a scratch working folder with a fresh copy of the registry stand-in (stubs/registry).
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/src/GARRETRA.csproj" -nologo -v q
work=$(mktemp -d)
cp -r "$root/stubs/registry" "$work/registry"
export MONO_REGISTRY_PATH="$work/registry"
args=()
for a in "$@"; do
  if [ -e "$a" ]; then args+=("$(realpath "$a")"); else args+=("$a"); fi
done
cd "$work"
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$root/src/bin/Debug/net48/GARRETRA.exe" "${args[@]}"
else
  exec xvfb-run -a mono "$root/src/bin/Debug/net48/GARRETRA.exe" "${args[@]}"
fi
