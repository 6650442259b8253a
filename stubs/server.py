#!/usr/bin/env python3
"""Stand-in for the app's servers: translation, sign look-up, the hand-shape files and the error log,
on 127.0.0.1. It also works as the HTTP proxy for the fixed hosts that the code names, so it reads
only the path of each request. Usage: server.py [port]"""
import html
import os
import re
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")
DECLARATION = '<?xml version="1.0"?>'


def sign(word):
    """The sign element of a word from data/signs/<word>.xml, or None when it is not known."""
    word = word.lower()
    path = os.path.join(DATA, "signs", word + ".xml")
    if not re.fullmatch(r"\w+", word) or not os.path.isfile(path):
        return None
    with open(path, encoding="utf-8") as f:
        return f.read().replace(DECLARATION, "").strip()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, content_type="text/xml; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def signs(self, words):
        """One XML declaration then the signs, escaped inside one root element; 404 when none is known."""
        found = [s for s in map(sign, words) if s]
        if not found:
            self.answer(404, "no sign for: " + " ".join(words), "text/plain; charset=utf-8")
        else:
            self.answer(200, "<string>" + html.escape(DECLARATION + "".join(found), quote=False) + "</string>")

    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        name = path.rsplit("/", 1)[-1]
        if "/retrieveSign/" in path:
            self.signs([name])
        elif name in ("fingerposes.xml", "handshapes.xml"):
            with open(os.path.join(DATA, name), encoding="utf-8") as f:
                self.answer(200, f.read())
        else:
            self.answer(404, "not found", "text/plain")

    def do_POST(self):
        path = urllib.parse.urlsplit(self.path).path
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        fields = urllib.parse.parse_qs(body, keep_blank_values=True)
        if path.endswith("/translate"):
            self.signs(fields.get("text", [""])[0].split())
        elif path.endswith("/AutoService.svc/InsertErrorLog"):
            for key, values in fields.items():
                print("error log: %s = %s" % (key, values[0].splitlines()[0] if values[0] else ""), flush=True)
            self.answer(200, "OK", "text/plain")
        else:
            self.answer(404, "not found", "text/plain")

    def log_message(self, format, *args):
        print("server: " + format % args, flush=True)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
