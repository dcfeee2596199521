#!/usr/bin/env bash
# Starts the web application from this folder: fastcgi-mono-server4 on 127.0.0.1:<fastcgi port> (9000)
# behind nginx on 127.0.0.1:<port> (8080): `start.sh [port [fastcgi port]]`; `start.sh stop` stops both.
# Run files go to obj/run/.
set -euo pipefail
app="$(cd "$(dirname "$0")" && pwd)"
run="$app/obj/run"
if [ "${1:-}" = stop ]; then
    for p in nginx fastcgi; do
        if [ -f "$run/$p.pid" ]; then kill "$(cat "$run/$p.pid")" 2>/dev/null || true; rm -f "$run/$p.pid"; fi
    done
    exit 0
fi
port="${1:-8080}"
fastcgi="${2:-9000}"
mkdir -p "$run/tmp"
cat > "$run/nginx.conf" <<EOF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    server {
        listen 127.0.0.1:$port;
        root $app;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi;
            fastcgi_param REQUEST_METHOD \$request_method;
            fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param QUERY_STRING \$query_string;
            fastcgi_param CONTENT_TYPE \$content_type;
            fastcgi_param CONTENT_LENGTH \$content_length;
            fastcgi_param SERVER_PORT \$server_port;
        }
    }
}
EOF
TMPDIR="$run/tmp" MONO_DEBUG=no-gdb-backtrace setsid fastcgi-mono-server4 "/applications=/:$app" /socket=tcp:127.0.0.1:$fastcgi \
    > "$run/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" -p "$run"
