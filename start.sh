#!/usr/bin/env bash
# MIR: ./start.sh (build and serve on http://127.0.0.1:8080/), ./start.sh stop, ./start.sh test
# Needs (as root) the Debian packages mono-devel mono-fastcgi-server4 nginx-light postgresql, and the .NET SDK.
set -u
cd "$(dirname "$0")"
ROOT=$PWD SITE=$PWD/src RUN=$PWD/.run PORT=${MIR_PORT:-8080}
URL=http://127.0.0.1:$PORT/

stop() {
  for f in nginx fastcgi; do
    [ -f "$RUN/$f.pid" ] || continue
    local pid; pid=$(cat "$RUN/$f.pid")
    kill "$pid" 2>/dev/null
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    rm -f "$RUN/$f.pid"
  done
  echo "MIR detenido"
}

start() {
  local falta=""
  for c in mono mcs fastcgi-mono-server4 nginx pg_ctlcluster psql dotnet; do
    command -v $c >/dev/null || falta="$falta $c"
  done
  [ -z "$falta" ] || { echo "Falta:$falta (apt-get install mono-devel mono-fastcgi-server4 nginx-light postgresql)"; return 1; }
  mkdir -p "$RUN" "$SITE/DocumentosTMP" "$SITE/App_Data"
  pg_ctlcluster 15 main start >/dev/null 2>&1
  pg_ctlcluster 15 main status >/dev/null || { echo "PostgreSQL no arrancó"; return 1; }
  local sql="su postgres -c"
  $sql "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname='mir'\"" | grep -q 1 ||
    $sql "psql -qc \"CREATE ROLE mir LOGIN PASSWORD 'mir'\""
  if ! $sql "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='mir'\"" | grep -q 1; then
    $sql "psql -qc 'CREATE DATABASE mir OWNER mir'" &&
      PGPASSWORD=mir psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U mir -d mir -f "$SITE/App_Data/esquema.sql" >/dev/null ||
      { echo "No se cargó el esquema"; return 1; }
  fi
  dotnet build "$SITE/MIR.csproj" -nologo -v q >"$RUN/build.log" 2>&1 || { tail -20 "$RUN/build.log"; return 1; }
  stop >/dev/null
  service nginx stop >/dev/null 2>&1
  MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9001 \
    >"$RUN/fastcgi.log" 2>&1 & echo $! >"$RUN/fastcgi.pid"
  cat >"$RUN/nginx.conf" <<CONF
daemon off; worker_processes 1; pid $RUN/nginx.pid; error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types; access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; client_max_body_size 50m;
  proxy_temp_path $RUN/proxy; uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  server { listen 127.0.0.1:$PORT; root $SITE; index default.aspx;
    location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:9001; } }
}
CONF
  nohup nginx -c "$RUN/nginx.conf" >>"$RUN/nginx-error.log" 2>&1 &
  for _ in $(seq 120); do
    curl -fso /dev/null "${URL}Login.aspx" && { echo "MIR en $URL (usuario admin)"; return 0; }
    sleep 1
  done
  echo "MIR no contesta en $URL; ver $RUN/fastcgi.log"; return 1
}

case "${1:-start}" in
  stop) stop ;;
  test) start || { stop; exit 1; }
        MIR_URL=$URL dotnet test "$ROOT/tests/MIR.Tests" | tee "$RUN/test.log"; s=${PIPESTATUS[0]}; stop
        sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$RUN/test.log"; exit $s ;;
  *) start ;;
esac
