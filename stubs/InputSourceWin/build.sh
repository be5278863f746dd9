#!/usr/bin/env bash
# Builds the plug-in stand-in under both names the scripts load: InputSourceWin and user32.dll.
set -euo pipefail
cd "$(dirname "$0")"
cc -shared -fPIC -O2 -o libInputSourceWin.so InputSourceWin.c
cp libInputSourceWin.so libuser32.dll.so
