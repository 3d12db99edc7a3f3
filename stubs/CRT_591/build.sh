#!/bin/sh
# Stand-in for the CRT-591 native library: builds crt_591.c into CRT_591.dll (a Linux shared library under the name the driver's DllImport asks for).
set -e
cd "$(dirname "$0")"
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/CRT_591.dll" crt_591.c
