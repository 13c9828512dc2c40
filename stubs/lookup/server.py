"""Stand-in for the regional lookup pages https://exchange-eu.example/server.html and
https://exchange-us.example/server.html (not the real servers). Python's http.server, wrapped in
ssl, serves on 127.0.0.1:443 a page holding <p>NAME</p>, NAME given on the command line.
Usage: server.py NAME CERTFILE KEYFILE"""
import http.server
import ssl
import sys

name, certfile, keyfile = sys.argv[1:4]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != "/server.html":
            self.send_error(404)
            return
        body = ("<html><body><p>%s</p></body></html>" % name).encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = http.server.ThreadingHTTPServer(("127.0.0.1", 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(certfile, keyfile)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
