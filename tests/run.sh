#!/usr/bin/env bash
# Runs the built InstallerUtility.exe under mono, each case in a fresh folder, against the
# stand-ins in stubs/. Needs root (to install the stand-ins and to run a case as nobody).
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
exe=$root/src/bin/Debug/net48/InstallerUtility.exe
install -D "$root/stubs/REGSVR32.EXE" /WINDOWS/SYSTEM32/REGSVR32.EXE
install -D "$root/stubs/REGEDIT.EXE" /WINDOWS/REGEDIT.EXE

log='c:\temp\kbd.log'
kbd='C:\hp\kbd'
unregister='REGSVR32 /S /U C:IXVEVOKBDMSIKBDIF.DLL
REGSVR32 /S /U C:IXVEVOKBDREDIRECT.OCX
REGSVR32 /S /U C:IXVEVOKBDKEYROUTE.OCX
REGEDIT /S /D C:IXVEVOKBDUNKBD.REG'
success='[InstallAction]Your install/uninstall action is successful!'
passed=0 failed=0 case=''

check() { # what, then a test command
  local what=$1; shift
  if "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $case: $what"; fi
}

fresh() { # a new folder holding kbd.bat and a C:\hp\kbd with a sub-folder and a read-only file
  case=$1
  cd "$(mktemp -d)" && cp "$root/stubs/kbd.bat" . && mkdir -p "$kbd/sub" && echo x > "$kbd/ro" && chmod 444 "$kbd/ro"
}

run() { out=$(mono "$exe" "$@"); rc=$?; }

fresh install
echo '[earlier run]' > "$log"
cp /bin/sleep kbd.exe
(./kbd.exe 60; echo $? > kbd.exe.rc) 2> /dev/null &
until pgrep -x kbd.exe > /dev/null; do sleep 0.1; done
run
check 'exit 3010' [ "$rc" = 194 ]
check 'unregisters in order, then runs kbd.bat' [ "$out" = "$unregister
kbd.bat ran" ]
check "$kbd deleted" [ ! -e "$kbd" ]
wait; check 'kbd.exe killed' [ "$(cat kbd.exe.rc)" = 137 ]
check 'earlier log line kept' [ "$(head -n 1 "$log")" = '[earlier run]' ]
check 'log ends with success' grep -qF "$success" <(tail -n 1 "$log")

fresh uninstall
run /U
check 'exit 3010' [ "$rc" = 194 ]
check 'unregisters, kbd.bat not run' [ "$out" = "$unregister" ]
check "$kbd deleted" [ ! -e "$kbd" ]

fresh 'wrong argument'
run /x
check 'exit 259' [ "$rc" = 3 ]
check 'nothing run' [ -z "$out" ]
check "$kbd untouched" [ -f "$kbd/ro" ]
check 'log says so' grep -qF '[IsCmdParamValid]The command line parameter is wrong.' "$log"

fresh 'kbd.bat missing'
rm kbd.bat
run
check 'exit 259' [ "$rc" = 3 ]
check 'no success logged' [ "$(grep -cF "$success" "$log")" = 0 ]

fresh 'not administrator'
cp "$exe" . && chown -R nobody . && chmod 700 .
timeout 60 su nobody -s /bin/sh -c "xvfb-run -a -s -ac sh -c 'mono InstallerUtility.exe > out & p=\$!
  xdotool search --sync --onlyvisible --name \"^OK\$\" key Return > /dev/null; wait \$p; echo \$? > rc'" 2> /dev/null
check 'exit 259' [ "$(cat rc)" = 3 ]
check 'nothing run' [ ! -s out ]
check "$kbd untouched" [ -f "$kbd/ro" ]
check 'log says so' grep -qF "[InstallAction]Can't perform action because it's not administrator account!" "$log"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
