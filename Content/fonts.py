#!/usr/bin/env python3
"""Puts each glyph's left side bearing back into the fonts mgcb built (Fonts/**/*.xnb), written uncompressed.

mgcb 3.8.3 adds a glyph's left side bearing to its width (kerning B) and leaves the bearing (kerning A) at 0, so
SpriteBatch draws every glyph that much too far left: ':' and '.' land inside the 't' or 'ť' before them. This
moves the bearing from B back to A; each glyph's advance A+B+C stays as it was."""
import glob
import os
import struct

HERE = os.path.dirname(os.path.abspath(__file__))


def lz4_block(src, size):
    out, i = bytearray(), 0

    def length(value):
        nonlocal i
        while value >= 15:
            i += 1
            value += src[i - 1]
            if src[i - 1] != 255:
                break
        return value

    while True:
        token = src[i]
        i += 1
        count = length(token >> 4)
        out += src[i:i + count]
        i += count
        if len(out) >= size:
            return bytes(out)
        back = src[i] | src[i + 1] << 8
        i += 2
        for _ in range(length(token & 15) + 4):
            out.append(out[-back])


def main():
    for path in glob.glob(os.path.join(HERE, 'Fonts', '**', '*.xnb'), recursive=True):
        data = open(path, 'rb').read()
        body = bytearray(lz4_block(data[14:], struct.unpack_from('<I', data, 10)[0]) if data[5] & 0x40 else data[10:])
        pos = 0

        def int7():
            nonlocal pos
            value = shift = 0
            while True:
                byte = body[pos]
                pos += 1
                value |= (byte & 0x7f) << shift
                shift += 7
                if byte < 0x80:
                    return value

        def uint():
            nonlocal pos
            pos += 4
            return struct.unpack_from('<I', body, pos - 4)[0]

        def count():
            int7()
            return uint()

        for _ in range(int7()):
            skip = int7() + 4
            pos += skip
        int7(), int7(), int7()
        pos += 12
        for _ in range(uint()):
            skip = uint()
            pos += skip
        glyphs = [struct.unpack_from('<4i', body, pos + 16 * k) for k in range(count())]
        pos += 16 * len(glyphs)
        crops = [struct.unpack_from('<4i', body, pos + 16 * k) for k in range(count())]
        pos += 16 * len(crops)
        for _ in range(count()):
            pos += 1 if body[pos] < 0x80 else 2 if body[pos] < 0xe0 else 3
        pos += 8
        for k in range(count()):
            a, b, c = struct.unpack_from('<3f', body, pos + 12 * k)
            bearing = b - glyphs[k][2] - (crops[k][2] - (a + b + c))
            if bearing > 0:
                struct.pack_into('<3f', body, pos + 12 * k, a + bearing, b - bearing, c)
        open(path, 'wb').write(data[:5] + bytes([data[5] & ~0x40]) + struct.pack('<I', 10 + len(body)) + body)


if __name__ == '__main__':
    main()
