#!/bin/sh
# Zostavi stranku (ak treba) a spusti ju: mono-fastcgi-server4 za nginx, oba na 127.0.0.1.
# Nastavenia: PORT (predvolene 8080; FastCGI pocuva na PORT+1), SITE (koren webu, predvolene src/SachovyPortal).
set -e
cd "$(dirname "$0")"
PORT="${PORT:-8080}"
SITE="$(cd "${SITE:-src/SachovyPortal}" && pwd)"
dotnet build src/SachovyPortal.csproj -nologo -v q -o "$SITE/bin"
RUN="$(mktemp -d)"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$((PORT + 1));
        }
    }
}
CONF
fastcgi-mono-server4 --applications=/:"$SITE" --socket=tcp:127.0.0.1:$((PORT + 1)) &
MONO=$!
nginx -e "$RUN/error.log" -c "$RUN/nginx.conf" &
NGINX=$!
trap 'kill $MONO $NGINX 2>/dev/null; rm -rf "$RUN"' EXIT INT TERM
echo "Portal bezi na http://127.0.0.1:$PORT/Default.aspx"
wait
