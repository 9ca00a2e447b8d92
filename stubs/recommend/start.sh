#!/bin/sh
# Stand-in for the recommendation server: python3's own http.server serves TuiJian/ as it is over
# https on port 8080, in the background, with a certificate for recommend.example made here and added
# to this machine's trusted ones, and a hosts entry points recommend.example, the name the game asks
# for, at this machine.
cd "$(dirname "$0")"
grep -q " recommend.example$" /etc/hosts || echo "127.0.0.1 recommend.example" >> /etc/hosts
crt=/usr/local/share/ca-certificates/recommend.example.crt
key=/etc/ssl/private/recommend.example.key
if [ ! -f "$crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=recommend.example \
        -addext subjectAltName=DNS:recommend.example -keyout "$key" -out "$crt" 2> /dev/null
    update-ca-certificates > /dev/null 2>&1
fi
python3 -c "
import http.server, ssl
server = http.server.ThreadingHTTPServer(('127.0.0.1', 8080), http.server.SimpleHTTPRequestHandler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain('$crt', '$key')
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()" > /dev/null 2>&1 &
for try in 1 2 3 4 5 6 7 8 9 10; do
    python3 -c "import urllib.request; urllib.request.urlopen('https://recommend.example:8080/TuiJian/yfxc.txt')" 2> /dev/null && exit 0
    sleep 0.5
done
echo "the recommendation server did not start" >&2
exit 1
