#!/usr/bin/env bash
# Builds the report module and runs it on 127.0.0.1: aiosmtpd (SMTP), fastcgi-mono-server4 and
# nginx, with the host example at http://127.0.0.1:8480/Host.aspx.
#   bash run.sh        build and start (what it starts is listed in .run/*.pid)
#   bash run.sh stop   stop what it started
#   bash run.sh test   build, start, run the tests, stop
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
run=$root/.run
www=$run/www

stop() {
  for name in nginx fastcgi smtp; do
    if [ -f "$run/$name.pid" ]; then
      kill "$(cat "$run/$name.pid")" 2>/dev/null || true
      rm -f "$run/$name.pid"
    fi
  done
}

start() {
  stop
  dotnet build tests/Tests.csproj -nologo -v q
  dotnet build example/Example.csproj -nologo -v q
  rm -rf "$www"
  mkdir -p "$www/bin" "$www/Core/ReportManagementApplet/ReportProviderViewers" "$run/nginx" /tmp/welririx-reports
  cp example/bin/Debug/net48/*.dll "$www/bin/"
  ln -s "$root/src/web.config" "$www/web.config"
  ln -s "$root/example/Host.aspx" "$www/Host.aspx"
  ln -s "$root/src/Settings" "$www/Core/ReportManagementApplet/Settings"
  for page in EmailReport ReportOptions ReportViewer ReportProviderViewers/SSRSViewer; do
    ln -s "$root/src/$page.aspx" "$www/Core/ReportManagementApplet/$page.aspx"
  done

  /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Debugging > "$run/smtp.log" 2>&1 &
  echo $! > "$run/smtp.pid"
  fastcgi-mono-server4 /applications=/:"$www/" /socket=tcp:127.0.0.1:9480 > "$run/fastcgi.log" 2>&1 &
  echo $! > "$run/fastcgi.pid"
  cat > "$run/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $run/nginx/nginx.pid;
events {}
http {
  access_log off;
  client_body_temp_path $run/nginx;
  proxy_temp_path $run/nginx;
  fastcgi_temp_path $run/nginx;
  server {
    listen 127.0.0.1:8480;
    root $www;
    location /ReportServer/ {
      alias $root/stubs/ReportServer/;
    }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9480;
    }
  }
}
CONF
  nginx -e "$run/nginx/error.log" -c "$run/nginx.conf" &
  echo $! > "$run/nginx.pid"

  for i in $(seq 60); do
    if curl -sf -o /dev/null http://127.0.0.1:8480/Host.aspx; then
      echo "Host example: http://127.0.0.1:8480/Host.aspx"
      return 0
    fi
    sleep 1
  done
  echo "The application did not answer; see $run/*.log" >&2
  return 1
}

case "${1:-start}" in
  stop) stop ;;
  test)
    trap stop EXIT
    start
    dotnet test tests/Tests.csproj --no-build
    ;;
  *) start ;;
esac
