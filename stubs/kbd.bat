#!/bin/sh
# Stand-in for the keyboard package's own install script: says that it ran.
echo "kbd.bat ran"
