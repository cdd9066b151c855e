#!/usr/bin/env bash
# Builds the stand-in for the Windows DLLs and copies it into the given folder
# under each DLL name that the library and its host import.
set -e
out=${1:?usage: build.sh OUTPUT_FOLDER}
here=$(dirname "$0")
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libwin32stub.so" "$here/win32.c"
for name in Shell32.dll shell32.dll User32 user32.dll ole32.dll propsys.dll; do
	cp "$out/libwin32stub.so" "$out/$name"
done
