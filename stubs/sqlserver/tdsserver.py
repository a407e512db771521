#!/usr/bin/env python3
"""Stand-in database server for the report events (provider SQL): it speaks enough of the SQL
Server wire protocol (TDS) for SqlClient to log in and run batches, and runs each statement for
real in an SQLite database file, one SQLite connection (autocommit) per client connection.

    python3 stubs/sqlserver/tdsserver.py --port 14330 --db /tmp/events.db
"""
import argparse
import socketserver
import sqlite3
import struct

PRELOGIN, LOGIN7, SQL_BATCH, ATTENTION, RESPONSE = 0x12, 0x10, 0x01, 0x06, 0x04
DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x02, 0x10, 0x20


def ucs2(text):
    return text.encode("utf-16-le")


def b_varchar(text):
    return struct.pack("<B", len(text)) + ucs2(text)


def done(status=0, rows=0):
    return struct.pack("<BHHQ", 0xFD, status, 0, rows)


def error(message):
    body = (struct.pack("<iBB", 50000, 1, 16) + struct.pack("<H", len(message)) + ucs2(message)
            + b_varchar("sqlserver-stub") + b_varchar("") + struct.pack("<i", 1))
    return struct.pack("<BH", 0xAA, len(body)) + body


def prelogin_answer():
    # VERSION (6 bytes) and ENCRYPTION = 2 (not supported), so the client stays in plain text.
    options = [(0x00, struct.pack(">IH", 0x0F000000, 0)), (0x01, b"\x02")]
    offset, head, data = 5 * len(options) + 1, b"", b""
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return head + b"\xFF" + data


def login_answer():
    body = struct.pack("<B", 1) + bytes([0x74, 0, 0, 4]) + b_varchar("sqlserver-stub") + bytes([15, 0, 0, 0])
    return struct.pack("<BH", 0xAD, len(body)) + body + done()


class Handler(socketserver.BaseRequestHandler):
    def read_exactly(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def read_message(self):
        """Reads packets until the one whose status marks the end of the message (bit 0x01)."""
        payload = b""
        while True:
            kind, status, length = struct.unpack(">BBH", self.read_exactly(8)[:4])
            payload += self.read_exactly(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, payload):
        self.request.sendall(struct.pack(">BBHHBB", RESPONSE, 0x01, len(payload) + 8, 0, 1, 0) + payload)

    def handle(self):
        database = sqlite3.connect(self.server.db, isolation_level=None)
        try:
            while True:
                kind, payload = self.read_message()
                if kind == PRELOGIN:
                    self.send(prelogin_answer())
                elif kind == LOGIN7:
                    self.send(login_answer())
                elif kind == SQL_BATCH:
                    headers = struct.unpack("<I", payload[:4])[0]
                    self.send(self.run(database, payload[headers:].decode("utf-16-le")))
                elif kind == ATTENTION:
                    self.send(done(DONE_ATTN))
        except EOFError:
            pass
        finally:
            database.close()

    def run(self, database, sql):
        try:
            rows = database.execute(sql).rowcount
        except sqlite3.Error as exc:
            return error(str(exc)) + done(DONE_ERROR)
        return done(DONE_COUNT, max(rows, 0))


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=1433)
    parser.add_argument("--db", required=True)
    args = parser.parse_args()
    with Server(("127.0.0.1", args.port), Handler) as server:
        server.db = args.db
        print("listening on 127.0.0.1:%d" % args.port, flush=True)
        server.serve_forever()


if __name__ == "__main__":
    main()
