#!/usr/bin/env bash
# Starts the site from the repo root: PostgreSQL and its database, the build, Mono's FastCGI server and nginx
# on 127.0.0.1:$PORT (default 8080). "./start.sh stop" ends what it started, by the process ids in .run/.
set -e
cd "$(dirname "$0")"
run=$PWD/.run web=$PWD/src/MVC_Project port=${PORT:-8080}
if [ "$1" = stop ]; then
    for name in nginx fastcgi postgres; do
        [ -f "$run/$name.pid" ] && kill "$(head -1 "$run/$name.pid")" 2>/dev/null || true
        rm -f "$run/$name.pid"
    done
    exit 0
fi
mkdir -p "$run" "$web/images"
if ! pg_ctlcluster 15 main status >/dev/null 2>&1; then
    pg_ctlcluster 15 main start
    head -1 /var/lib/postgresql/15/main/postmaster.pid > "$run/postgres.pid"
fi
sql() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'insaniyat'")" = 1 ] || sql "CREATE ROLE insaniyat LOGIN PASSWORD 'insaniyat'"
[ "$(sql "SELECT 1 FROM pg_database WHERE datname = 'insaniyat'")" = 1 ] || sql "CREATE DATABASE insaniyat OWNER insaniyat"
PGPASSWORD=insaniyat PGOPTIONS="-c client_min_messages=warning" psql -q -h 127.0.0.1 -U insaniyat -d insaniyat -f src/MVC_Project/Models/InsaniyatDB.sql
dotnet build src/MVC_Project -nologo -v q
fastcgi-mono-server4 /applications=/:$web/ /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx.conf" <<EOF
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path /tmp/insaniyat-body;
    proxy_temp_path /tmp/insaniyat-proxy;
    fastcgi_temp_path /tmp/insaniyat-fastcgi;
    uwsgi_temp_path /tmp/insaniyat-uwsgi;
    scgi_temp_path /tmp/insaniyat-scgi;
    server {
        listen 127.0.0.1:$port;
        root $web;
        location / {
            rewrite ^/$ /Home/Index;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
EOF
nginx -c "$run/nginx.conf" -p "$run"
for i in $(seq 120); do
    curl -s -o /dev/null "http://127.0.0.1:$port/Home/About" && break
    sleep 1
done
echo "Site running at http://127.0.0.1:$port/"
