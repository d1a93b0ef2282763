#!/bin/bash
# Builds the native stand-ins (libcoredll.so, libaygshell.so, libBox2D_WinMobile.so) into the
# folder given, next to the program, where Mono looks for [DllImport("X.dll")] as libX.so.
set -e
out="${1:?usage: build-native.sh OUTDIR}"
here="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$out"
gcc -shared -fPIC -O2 -o "$out/libcoredll.so" "$here/coredll/coredll.c" -lpthread
gcc -shared -fPIC -O2 -I"$here/coredll" -o "$out/libaygshell.so" "$here/aygshell/aygshell.c" -lpthread
g++ -shared -fPIC -O2 -o "$out/libBox2D_WinMobile.so" "$here/Box2D_WinMobile/box2d_winmobile.cpp" -lbox2d
