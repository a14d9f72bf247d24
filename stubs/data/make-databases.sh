#!/usr/bin/env bash
# Stand-in data: makes the SQLite files that the stand-ins read (the BizTalk WMI namespaces, the
# management and BAM databases) from the SQL scripts beside this file, and copies
# applicationHost.config, into DIR (default: $LORLENO_STUB_DATA, else /tmp/lorleno-stub-data).
# @MACHINE@ in the scripts becomes this machine's name, so the sample host instances run here.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=${1:-${LORLENO_STUB_DATA:-${TMPDIR:-/tmp}/lorleno-stub-data}}
mkdir -p "$dir"
machine=$(hostname)
for sql in "$here"/*.sql; do
  db="$dir/$(basename "$sql" .sql).db"
  rm -f "$db"
  sed "s/@MACHINE@/$machine/g" "$sql" | sqlite3 "$db"
done
cp "$here/applicationHost.config" "$dir/"
echo "$dir"
