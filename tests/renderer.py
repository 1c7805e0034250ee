#!/usr/bin/env python3
# Stand-in for "ShapeText.exe --worker" (WPF, Windows only) in the tests: answers each job line with a blank PNG of
# the job's width and height, "-" when the text holds FAIL, and stops at a text holding QUIT. Every job line is
# appended to requests.log beside this file.
import base64, os, struct, sys, zlib


def chunk(kind, data):
    return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))


log = open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "requests.log"), "a", encoding="utf-8")
for line in sys.stdin:
    log.write(line)
    log.flush()
    job = line.rstrip("\n").split("\t")
    text = base64.b64decode(job[8]).decode("utf-8")
    if "QUIT" in text:
        break
    if "FAIL" in text:
        print(job[0] + "\t-", flush=True)
        continue
    width, height = int(job[2]), int(job[3])
    png = b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0)) + \
        chunk(b"IDAT", zlib.compress(b"\0" * (width * 4 + 1) * height)) + chunk(b"IEND", b"")
    print(job[0] + "\t" + base64.b64encode(png).decode("ascii"), flush=True)
