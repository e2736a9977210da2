# Stand-in for the virus-scanning web service. python3 stubs/virustotal.py COMMAND ARGS...
# runs COMMAND with VIRUSTOTAL_API pointing at it on 127.0.0.1 and exits with its exit code.
import email.parser, hashlib, json, os, subprocess, sys, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

files = {}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        reply = {'result': 0}
        if url.path.endswith('/scan_file.json'):
            if parse_qs(url.query).get('key', [''])[0]:
                head = b'Content-Type: ' + self.headers['Content-Type'].encode() + b'\r\n\r\n'
                message = email.parser.BytesParser().parsebytes(head + body)
                data = message.get_payload()[0].get_payload(decode=True)
                scan_id = hashlib.sha256(data).hexdigest()
                files[scan_id] = data
                reply = {'result': 1, 'scan_id': scan_id}
        elif url.path.endswith('/get_file_report.json'):
            form = parse_qs(body.decode())
            data = files.get(form.get('resource', [''])[0])
            if form.get('key', [''])[0] and data is not None:
                reply = {'result': 1, 'md5': hashlib.md5(data).hexdigest(), 'size': len(data),
                         'positives': int(b'EICAR-STANDARD-ANTIVIRUS-TEST-FILE' in data)}
        out = json.dumps(reply, separators=(',', ':')).encode()
        self.send_response(200)
        self.send_header('Content-Length', str(len(out)))
        self.end_headers()
        self.wfile.write(out)


server = ThreadingHTTPServer(('127.0.0.1', 0), Handler)
threading.Thread(target=server.serve_forever, daemon=True).start()
env = dict(os.environ, VIRUSTOTAL_API='http://127.0.0.1:%d/api/' % server.server_port)
sys.exit(subprocess.run(sys.argv[1:], env=env).returncode)
