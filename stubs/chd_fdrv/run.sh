#!/bin/sh
# Stand-in for the CHD driver's run.bat (Linux): starts chd_fdrv in this folder, in the background.
cd "$(dirname "$0")"
nohup ./chd_fdrv >/dev/null 2>&1 &
