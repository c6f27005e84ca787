#!/usr/bin/env bash
# Starts the two web sites on this machine (build first: dotnet build MMWeb.slnx):
#   the Array Manager stand-in (stubs/ArrayManager) with its sample data,
#   one fastcgi-mono-server4 serving both sites, and nginx in front of it, all on 127.0.0.1.
# Usage: ./start.sh          start, print the sites' addresses
#        ./start.sh stop     stop what a start started (by the process ids it saved)
# Settings (environment):
#   CONSOLE_PORT (8080)  admin console, 003_MMWebConsole      MAIL_PORT (8081)  quarantine site, 004_MMWebMail
#   ARRAY_MANAGER_PORT (19001; the sites' Web.config names the port they connect to)
#   ARRAY_MANAGER_DATA (stubs/ArrayManager/sample.xml)       RUN_DIR (./run: configuration, logs, process ids, outbox)
#   CONSOLE_SITE, MAIL_SITE (the two site folders). Site ports must be below 32768 (the FastCGI server
#   reads them as 16-bit numbers).
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN_DIR=${RUN_DIR:-$ROOT/run}
CONSOLE_PORT=${CONSOLE_PORT:-8080}
MAIL_PORT=${MAIL_PORT:-8081}
ARRAY_MANAGER_PORT=${ARRAY_MANAGER_PORT:-19001}
ARRAY_MANAGER_DATA=${ARRAY_MANAGER_DATA:-$ROOT/stubs/ArrayManager/sample.xml}
CONSOLE_SITE=${CONSOLE_SITE:-$ROOT/003_MMWebConsole}
MAIL_SITE=${MAIL_SITE:-$ROOT/004_MMWebMail}
# Windows-style paths in the code (backslashes): mapped by Mono where it still can. Mono 6.8 no
# longer maps the case of file names; mixed-case page names are mapped by nginx below.
export MONO_IOMAP=all

stop() {
	for name in nginx fastcgi arraymanager; do
		if [ -f "$RUN_DIR/$name.pid" ]; then
			kill "$(cat "$RUN_DIR/$name.pid")" 2>/dev/null || true
			rm -f "$RUN_DIR/$name.pid"
		fi
	done
	rm -f "$RUN_DIR/fastcgi.sock"
}

# wait_for TEST WHAT LOG NAME: waits up to 30 s for TEST to succeed while process NAME runs.
wait_for() {
	for i in $(seq 300); do
		kill -0 "$(cat "$RUN_DIR/$4.pid")" 2>/dev/null || break
		if eval "$1"; then return 0; fi
		sleep 0.1
	done
	echo "$2 did not start; see $3" >&2
	stop
	exit 1
}

port_open() {
	(exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

if [ "$1" = "stop" ]; then
	stop
	exit 0
fi

if [ ! -f "$ROOT/stubs/ArrayManager/bin/Debug/net48/ArrayManager.exe" ] || [ ! -d "$CONSOLE_SITE/bin" ]; then
	echo "Build first: dotnet build MMWeb.slnx" >&2
	exit 1
fi
mkdir -p "$RUN_DIR/nginx"
stop
for port in "$ARRAY_MANAGER_PORT" "$CONSOLE_PORT" "$MAIL_PORT"; do
	if port_open "$port"; then
		echo "Port $port is in use (another start?)" >&2
		exit 1
	fi
done

# Array Manager stand-in.
mono "$ROOT/stubs/ArrayManager/bin/Debug/net48/ArrayManager.exe" "$ARRAY_MANAGER_DATA" \
	--port "$ARRAY_MANAGER_PORT" --outbox "$RUN_DIR/outbox" >"$RUN_DIR/arraymanager.log" 2>&1 </dev/null &
echo $! >"$RUN_DIR/arraymanager.pid"
wait_for "port_open $ARRAY_MANAGER_PORT" "The Array Manager stand-in" "$RUN_DIR/arraymanager.log" arraymanager

# One FastCGI server for both sites, chosen by the port a request came in on.
fastcgi-mono-server4 "/applications=*:$CONSOLE_PORT:/:$CONSOLE_SITE,*:$MAIL_PORT:/:$MAIL_SITE" \
	"/socket=unix:$RUN_DIR/fastcgi.sock" >"$RUN_DIR/fastcgi.log" 2>&1 </dev/null &
echo $! >"$RUN_DIR/fastcgi.pid"
wait_for "[ -S '$RUN_DIR/fastcgi.sock' ]" "fastcgi-mono-server4" "$RUN_DIR/fastcgi.log" fastcgi
chmod 666 "$RUN_DIR/fastcgi.sock"

# Page and image names are linked in mixed case ("mails.aspx", "Mails.aspx"); the sites' files
# are found whatever the case of the request, as on Windows.
case_rewrites() {
	(cd "$1" && find . -path ./src -prune -o -path ./obj -prune -o -path ./bin -prune -o -type f -print) | sed 's|^\./||' |
	while read -r file; do
		pattern=$(printf '%s' "$file" | sed 's/[][\.*^$+?(){}|]/\\&/g')
		printf '\t\trewrite "(?i)^/%s$" "/%s" last;\n' "$pattern" "$file"
	done
}

server() {
	cat <<EOF
	server {
		listen 127.0.0.1:$1;
		root $2;
		rewrite ^/$ /Default.aspx last;
$(case_rewrites "$2")
		location / {
			fastcgi_param QUERY_STRING \$query_string;
			fastcgi_param REQUEST_METHOD \$request_method;
			fastcgi_param CONTENT_TYPE \$content_type;
			fastcgi_param CONTENT_LENGTH \$content_length;
			fastcgi_param SCRIPT_NAME \$uri;
			fastcgi_param SCRIPT_FILENAME \$document_root\$uri;
			fastcgi_param PATH_INFO "";
			fastcgi_param REQUEST_URI \$uri\$is_args\$args;
			fastcgi_param DOCUMENT_ROOT \$document_root;
			# HTTP/1.0 towards the FastCGI server: a page that flushes early is not chunk-encoded
			# twice (nginx frames the response to the browser itself).
			fastcgi_param SERVER_PROTOCOL HTTP/1.0;
			fastcgi_param REMOTE_ADDR \$remote_addr;
			fastcgi_param REMOTE_PORT \$remote_port;
			fastcgi_param SERVER_ADDR \$server_addr;
			fastcgi_param SERVER_PORT \$server_port;
			fastcgi_param SERVER_NAME \$server_name;
			fastcgi_pass unix:$RUN_DIR/fastcgi.sock;
		}
	}
EOF
}

{
	[ "$(id -u)" = 0 ] && echo "user root;"
	cat <<EOF
worker_processes 1;
pid $RUN_DIR/nginx/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events { worker_connections 64; }
http {
	access_log $RUN_DIR/nginx/access.log;
	client_body_temp_path $RUN_DIR/nginx/body;
	fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
	proxy_temp_path $RUN_DIR/nginx/proxy;
	uwsgi_temp_path $RUN_DIR/nginx/uwsgi;
	scgi_temp_path $RUN_DIR/nginx/scgi;
$(server "$CONSOLE_PORT" "$CONSOLE_SITE")
$(server "$MAIL_PORT" "$MAIL_SITE")
}
EOF
} >"$RUN_DIR/nginx.conf"
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR/nginx" -g "daemon off;" >"$RUN_DIR/nginx/stderr.log" 2>&1 </dev/null &
echo $! >"$RUN_DIR/nginx.pid"
wait_for "port_open $CONSOLE_PORT && port_open $MAIL_PORT" "nginx" "$RUN_DIR/nginx/error.log" nginx

echo "Admin console:   http://127.0.0.1:$CONSOLE_PORT/"
echo "Quarantine site: http://127.0.0.1:$MAIL_PORT/"
echo "Stop with: $0 stop"
