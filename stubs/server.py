#!/usr/bin/env python3
"""Stand-in for the web services that Zimu and BaiduASR call, reached as an HTTP proxy
(http_proxy); https requests come through CONNECT and are answered over TLS with a
certificate signed by the stand-in CA that setup makes.
- the translation page (POST http://www.dreye.com.cn/trans/): no served package translates
  offline, so this is a plain stand-in: its textarea holds the posted text marked with the
  target language, as "[zh-CHS] hello";
- the two token endpoints (openapi.baidu.com, aip.baidubce.com): a sign-in service, so a plain
  stand-in that issues a token for any key;
- pro_api and server_api (vop.baidu.com): a token it did not issue gets err_no 3302; otherwise
  the audio is recognised with pocketsphinx through recognize.c."""
import base64, ctypes, html, io, json, os, secrets, ssl, sys, wave
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

OUT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "out")
TOKENS = os.path.join(OUT, "tokens.txt")
recognizer = ctypes.CDLL(os.path.join(OUT, "librecognize.so"))
recognizer.stub_recognize.restype = ctypes.c_void_p
libc = ctypes.CDLL(None)
tls = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
tls.load_cert_chain(os.path.join(OUT, "server.pem"), os.path.join(OUT, "server.key"))


def recognize(pcm):
    text = recognizer.stub_recognize(pcm, len(pcm) // 2)
    try:
        return ctypes.string_at(text).decode()
    finally:
        libc.free(ctypes.c_void_p(text))


def issue_token():
    token = "24." + secrets.token_hex(16)
    with open(TOKENS, "a") as f:
        f.write(token + "\n")
    return {"access_token": token, "expires_in": 2592000,
            "scope": "audio_voice_assistant_get brain_all_scope"}


def issued(token):
    return bool(token) and os.path.exists(TOKENS) and token in open(TOKENS).read().split()


def asr(token, pcm):
    if not issued(token):
        return {"err_no": 3302, "err_msg": "authentication failed."}
    return {"err_no": 0, "err_msg": "success.", "result": [recognize(pcm)]}


def translate(body):
    form = parse_qs(body.decode("utf-8"))
    marked = "[%s] %s" % (form.get("to", [""])[0], form.get("t_value", [""])[0])
    return ('<html><body><form><textarea name="t_r" id="t_r_id" class="transtext">%s</textarea>'
            "</form></body></html>" % html.escape(marked)).encode()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, format, *args):
        pass

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.close_connection = True
        Handler(tls.wrap_socket(self.connection, server_side=True), self.client_address, self.server)

    def do_GET(self):
        self.answer(b"")

    def do_POST(self):
        self.answer(self.rfile.read(int(self.headers.get("Content-Length", 0))))

    def answer(self, body):
        url = urlsplit(self.path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        kind = "application/json"
        if (host, url.path) == ("www.dreye.com.cn", "/trans/"):
            reply, kind = translate(body), "text/html; charset=utf-8"
        elif host in ("openapi.baidu.com", "aip.baidubce.com") and url.path == "/oauth/2.0/token":
            reply = issue_token()
        elif (host, url.path) == ("vop.baidu.com", "/pro_api"):
            reply = asr(query.get("token"), body)
        elif (host, url.path) == ("vop.baidu.com", "/server_api"):
            request = json.loads(body)
            with wave.open(io.BytesIO(base64.b64decode(request.get("speech", "")))) as audio:
                reply = asr(request.get("token"), audio.readframes(audio.getnframes()))
        else:
            self.send_error(404)
            return
        if not isinstance(reply, bytes):
            reply = json.dumps(reply, ensure_ascii=False).encode()
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8377), Handler).serve_forever()
