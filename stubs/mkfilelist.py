#!/usr/bin/env python3
"""Stand-in for the patch server's manifest tool: writes DIR/filelist.txt, a line
`<path> <length> <crc32 as 8 lowercase hex digits>` for every file under DIR but
filelist.txt, version_patcher.txt and PBPatcher.exe, sorted by path.
Usage: stubs/mkfilelist.py DIR"""
import os, sys, zlib

root = sys.argv[1]
entries = []
for folder, _, names in os.walk(root):
    for name in names:
        path = os.path.relpath(os.path.join(folder, name), root).replace(os.sep, "/")
        if path in ("filelist.txt", "version_patcher.txt", "PBPatcher.exe"):
            continue
        with open(os.path.join(folder, name), "rb") as f:
            data = f.read()
        entries.append((path, len(data), zlib.crc32(data)))
with open(os.path.join(root, "filelist.txt"), "w", newline="\n") as f:
    for path, length, crc in sorted(entries):
        f.write("%s %d %08x\n" % (path, length, crc))
