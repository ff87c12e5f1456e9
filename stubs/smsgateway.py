#!/usr/bin/env python3
# Stand-in for the SMS provider's servers (smsauth.example's log-on and balance scripts and the
# smsgateway.example:9001 HTTPSMS gateway), which are not here. Reached as the program's HTTP proxy:
#   python3 stubs/smsgateway.py PORT USERNAME PASSWORD CREDIT [--latest VERSION]
# It listens on 127.0.0.1, checks the password, keeps the credit and prints each message it accepts.
import re
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit, parse_qs

args = sys.argv[1:]
latest = None
if '--latest' in args:
    at = args.index('--latest')
    latest = args[at + 1]
    del args[at:at + 2]
port, username, password, credit = int(args[0]), args[1], args[2], int(args[3])
next_id = 1


def version(text):
    return [int(part) for part in re.findall(r'\d+', text.split('+')[0])]


class Gateway(BaseHTTPRequestHandler):
    def do_GET(self):
        global credit, next_id
        url = urlsplit(self.path)
        query = dict((key, values[0]) for key, values in parse_qs(url.query, keep_blank_values=True).items())
        known = query.get('UN') == username and query.get('P') == password
        if url.path == '/cgi-bin/desktopsms/authenticate.cgi':
            old = latest is not None and version(query.get('V', '')) < version(latest)
            self.reply('OK "http://www.smsprovider.example" "support@smsprovider.example" '
                       '"http://help.smsprovider.example" %d' % old if known else 'ERR -10')
        elif url.path == '/cgi-bin/desktopsms/balance.cgi':
            self.reply('OK %d' % credit if known else 'ERR -10')
        elif url.path == '/HTTPSMS':
            if not known:
                return self.send_error(401)
            if not query.get('DA') or 'M' not in query:
                return self.send_error(400)
            codes = []
            for destination in query['DA'].split(','):
                if not (destination.isdigit() and 7 <= len(destination) <= 15):
                    codes.append(-15)
                elif credit <= 0:
                    codes.append(-5)
                else:
                    credit -= 1
                    codes.append(next_id)
                    print('id=%d DA=%s SA=%s DC=%s DR=%s UR=%s M=%r' % (next_id, destination, query.get('SA'), query.get('DC'),
                          query.get('DR'), query.get('UR'), query['M']), flush=True)
                    next_id += 1
            self.reply('OK %s UR:%s' % (' '.join(str(code) for code in codes), query.get('UR', '')))
        else:
            self.send_error(404)

    def reply(self, text):
        body = text.encode()
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(('127.0.0.1', port), Gateway).serve_forever()
