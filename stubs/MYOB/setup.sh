#!/bin/sh
# Stands in for installing MYOB's ODBC driver: builds the MYOAU0901 driver, writes an odbcinst.ini naming it,
# creates the company file from company.sql if missing, and prints the ODBCSYSINI value to use.
# usage: stubs/MYOB/setup.sh <company-file-path>   (output folder: $MYOB_BUILD, default stubs/MYOB/build)
set -e
[ -n "$1" ] || { echo "usage: $0 <company-file-path>" >&2; exit 2; }
here=$(cd "$(dirname "$0")" && pwd)
out=${MYOB_BUILD:-$here/build}
mkdir -p "$out"
out=$(cd "$out" && pwd)
lib=$(dpkg -L libsqliteodbc | grep '/libsqlite3odbc\.so$' | head -n 1)
[ -n "$lib" ] || { echo "libsqliteodbc is not installed" >&2; exit 1; }
so=$out/libmyoau0901.so
if [ ! "$so" -nt "$here/myob.c" ] || ! grep -qF "$lib" "$so"; then
  gcc -shared -fPIC -O2 -o "$so" "$here/myob.c" -ldl -DSQLITEODBC="\"$lib\""
fi
printf '[MYOAU0901]\nDescription=MYOB ODBC driver stand-in\nDriver=%s\n' "$so" > "$out/odbcinst.ini"
[ -f "$1" ] || { rm -f "$1.new"; sqlite3 -bail "$1.new" < "$here/company.sql" && mv "$1.new" "$1"; }
echo "$out"
