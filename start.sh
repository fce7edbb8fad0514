#!/bin/bash
# 启动站点：nginx 监听 127.0.0.1:端口，请求交给 mono-fastcgi-server4（端口+1）；数据库不存在时按 App_Data/schema.sql 创建。
# 用法：bash start.sh [端口，默认 8080] [站点目录，默认 src]
port=${1:-8080}
site=$(realpath "${2:-$(dirname "$0")/src}")
[ -f "$site/App_Data/MvcEnterprise.db" ] || sqlite3 "$site/App_Data/MvcEnterprise.db" < "$site/App_Data/schema.sql" || exit 1
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$((port + 1));
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:$site/ /socket=tcp:127.0.0.1:$((port + 1)) & fcgi=$!
nginx -e "$run/error.log" -c "$run/nginx.conf" -g 'daemon off;' & web=$!
trap 'kill $fcgi $web; rm -rf "$run"' EXIT
trap exit INT TERM
echo "http://127.0.0.1:$port/Library/Install.aspx?even=iloveyou"
wait
