#!/bin/sh
# Stand-in for the Geidea terminal API: builds madaapi.c into madaapi.dll (a Linux shared library under the name MadaapiClient's DllImport asks for).
set -e
cd "$(dirname "$0")"
out="${1:-.}"
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/madaapi.dll" madaapi.c
