#!/bin/sh
# Stand-in for the Windows script of the launcher's folder.
echo "DeleteFiles.bat started in $PWD"
