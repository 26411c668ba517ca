#!/bin/sh
# Rebuilds the game's content (Content/**/*.xnb) from content.txt, Source/ and Effects/.
# Needs: the .NET SDK, python3, and Debian's libfreeimage3, libassimp5 and fonts-dejavu-core.
set -e
cd "$(dirname "$0")"
dotnet tool restore >/dev/null
arch=$(dpkg-architecture -qDEB_HOST_MULTIARCH 2>/dev/null || echo "$(uname -m)-linux-gnu")
libdir=/usr/lib/$arch
for lib in libfreeimage.so.3 libassimp.so.5; do
    [ -e "$libdir/$lib" ] || { echo "missing $libdir/$lib: apt-get install libfreeimage3 libassimp5 fonts-dejavu-core" >&2; exit 1; }
done
# mgcb loads libfreeimage.so by that name: give it Debian's.
mkdir -p ../obj/content/lib
ln -sf "$libdir/libfreeimage.so.3" ../obj/content/lib/libfreeimage.so
ln -sf "$libdir/libassimp.so.5" ../obj/content/lib/libassimp.so
# mgcb loads its own runtimes/<rid>/native/libassimp.so by path; on arm64 that one needs glibc 2.38: point it at Debian's.
if [ "$(uname -m)" = aarch64 ]; then
    tooldir=$(dirname "$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/dotnet-mgcb/3.8.3" -name mgcb.dll | head -n 1)")
    native="$tooldir/runtimes/linux-arm64/native/libassimp.so"
    if [ "$(readlink -f "$native")" != "$(readlink -f "$libdir/libassimp.so.5")" ]; then
        [ -e "$native.orig" ] || cp "$native" "$native.orig"
        ln -sf "$libdir/libassimp.so.5" "$native"
    fi
fi
python3 gen_mgcb.py
LD_LIBRARY_PATH="$PWD/../obj/content/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" dotnet mgcb /@:Content.mgcb "$@"
python3 fonts.py
python3 Effects/mgfx.py
