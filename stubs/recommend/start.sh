#!/bin/sh
# Stand-in for the recommendation server: python3's own http.server serves TuiJian/ as it is on port
# 8080, in the background, and a hosts entry points recommend.example, the name the game asks for,
# at this machine.
cd "$(dirname "$0")"
grep -q " recommend.example$" /etc/hosts || echo "127.0.0.1 recommend.example" >> /etc/hosts
python3 -m http.server 8080 --bind 127.0.0.1 > /dev/null 2>&1 &
for try in 1 2 3 4 5 6 7 8 9 10; do
    python3 -c "import urllib.request; urllib.request.urlopen('http://recommend.example:8080/TuiJian/yfxc.txt')" 2> /dev/null && exit 0
    sleep 0.5
done
echo "the recommendation server did not start" >&2
exit 1
