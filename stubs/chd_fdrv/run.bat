@echo off
rem Stand-in for the CHD driver's run.bat (Windows): starts chd_fdrv in this folder.
cd /d "%~dp0"
start "" chd_fdrv.exe
