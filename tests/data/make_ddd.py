#!/usr/bin/env python3
# Writes the hand-built test downloads to the tachograph data dictionary (Annex 1B):
# driver_card_g1.ddd (a first-generation driver card, also the card image of the PC/SC stand-in),
# company_card_g1.ddd, workshop_card_g2.ddd (a second-generation workshop card) and
# vehicle_unit_g1.ddd.
import struct, calendar, os
here = os.path.dirname(os.path.abspath(__file__))
def t(y, m, d, hh=0, mm=0): return struct.pack('>I', calendar.timegm((y, m, d, hh, mm, 0)))
def name(s, n=36): return bytes([1]) + s.encode('latin-1').ljust(n - 1, b' ')
def ia5(s, n): return s.encode('ascii').ljust(n, b' ')
def blk(fid, typ, data): return struct.pack('>HBH', fid, typ, len(data)) + data
def sig(fid, n=128): return bytes([fid & 0xFF]) * n
def change(act, minutes, slot=0): return struct.pack('>H', (slot << 15) | (act << 11) | minutes)
def day(prev, date, changes): return struct.pack('>HH', prev, 12 + 2 * len(changes)) + date + b'\x00\x01' + struct.pack('>H', 250) + b''.join(changes)

def card(kind, gen):
    icc = bytes([1]) + b'\x00\x12\x34\x56' + b'\x06\x24' + bytes([kind, 0x20]) + ia5('e1-123', 8) + bytes(8)
    size = 200
    if kind == 1:
        number, holder = 'DF00001234567801', name('Mustermann') + name('Max') + b'\x19\x80\x05\x17' + b'de'
    elif kind == 4:
        number, holder = 'D000001234567001', name('Spedition Muster') + name('Am Hafen 2') + b'de'
    else:
        number, holder = 'DW00000000042001', name('Werkstatt Nord') + name('Hafenstr. 1, Kiel') + name('Schmidt') + name('Anna') + b'de'
    ident = b'\x0D' + ia5(number, 16) + name('KBA Flensburg') + t(2023, 1, 10) + t(2023, 1, 15) + t(2028, 1, 14) + holder
    # Two days in a cyclic buffer of 200 bytes: the older one wraps around its end.
    d1 = day(0, t(2024, 3, 4), [change(0, 0), change(3, 360), change(0, 630)])
    d2 = day(len(d1), t(2024, 3, 5), [change(2, 420), change(3, 480), change(1, 720), change(0, 975)])
    ring = bytearray(size); start = 190
    for i, b in enumerate(d1): ring[(start + i) % size] = b
    newest = (start + len(d1)) % size
    ring[newest:newest + len(d2)] = d2
    activity = struct.pack('>HH', start, newest) + bytes(ring)
    if kind == 4:
        app = bytes([kind, 0, 2]) + struct.pack('>H', 230)
        out = blk(0x0002, 0, icc) + blk(0x0005, 0, b'\x99\x88\x77\x66\x55\x44\x33\x22') + blk(0xC100, 0, bytes(194)) + blk(0xC108, 0, bytes(194))
        for fid, data in [(0x0501, app), (0x0520, ident), (0x050C, bytes(50))]: out += blk(fid, 0, data) + blk(fid, 1, sig(fid))
        return out
    if gen == 1:
        app = bytes([kind, 0, 2, 12, 6]) + struct.pack('>HHB', size, 84, 112) + (bytes([88]) if kind == 2 else b'')
    else:
        app = bytes([kind, 1, 0, 12, 6]) + struct.pack('>HHH', size, 84, 112) + (bytes([88]) if kind == 2 else b'') + struct.pack('>HHH', 24, 56, 10)
    signed = [(0x0501, app), (0x0520, ident), (0x050E, t(2024, 3, 1)) if kind == 1 else (0x0509, b'\x00\x03'),
              (0x0521, name('KBA') + b'\x0D' + ia5('B072RRE2I55', 16)), (0x0502, bytes(24)), (0x0503, bytes(12)),
              (0x0504, activity), (0x0505, bytes(31)), (0x0506, bytes(11)), (0x0507, bytes(19)), (0x0508, bytes(46)),
              (0x0522, bytes(10))]
    if kind == 2: signed.append((0x050A, bytes(20)))
    d, s, n = (0, 1, 128) if gen == 1 else (2, 3, 64)
    out = blk(0x0002, 0, icc) + blk(0x0005, 0, b'\x11\x22\x33\x44\x55\x66\x77\x88')
    certs = [0xC100, 0xC108] if gen == 1 else [0xC100, 0xC101, 0xC108, 0xC109]
    out += b''.join(blk(c, d, bytes([c & 0xFF]) * (194 if gen == 1 else 204)) for c in certs)
    for fid, data in signed: out += blk(fid, d, data) + blk(fid, s, sig(fid, n))
    return out

def full_card(kind, number): return bytes([kind, 0x0D]) + ia5(number, 16)

def vu():
    cert = bytes(194)
    overview = (ia5('WMA06XZZ7NP123456', 17) + b'\x0D' + name('M-AB 1234', 14) + t(2024, 3, 6, 9, 30)
                + t(2024, 3, 4) + t(2024, 3, 6) + b'\x11'
                + t(2024, 2, 1, 8) + full_card(4, 'D000001234567001') + name('Spedition Muster')
                + b'\x01' + t(2024, 1, 2, 7) + bytes(4) + name('Spedition Muster') + name('Am Hafen 2') + full_card(4, 'D000001234567001')
                + b'\x00')
    iw = (name('Mustermann') + name('Max') + full_card(1, 'DF00001234567801') + t(2028, 1, 14) + t(2024, 3, 5, 6)
          + b'\x00\x10\x00' + b'\x00' + t(2024, 3, 5, 17) + b'\x00\x10\x64' + b'\x0D' + name('M-XY 1', 14) + t(2024, 3, 1) + b'\x00')
    activities = (t(2024, 3, 5) + b'\x00\x10\x00' + b'\x00\x01' + iw
                  + b'\x00\x03' + change(0, 0) + change(3, 400) + change(0, 900) + b'\x00' + b'\x00\x00')
    calibration = (b'\x03' + name('Werkstatt Nord') + name('Hafenstr. 1, Kiel') + full_card(2, 'DW00000000042001') + t(2028, 1, 14)
                   + ia5('WMA06XZZ7NP123456', 17) + b'\x0D' + name('M-AB 1234', 14) + b'\x1F\x40\x1F\x40\x0C\x80'
                   + ia5('315/70 R22.5', 15) + b'\x5A' + b'\x00\x00\x00' + b'\x00\x10\x00' + t(2024, 1, 1) + t(2024, 1, 1) + t(2026, 1, 1))
    technical = name('Hersteller') + name('Strasse 1') + ia5('1381.1234', 16) + bytes(8 + 8 + 4 + 8) + bytes(20) + b'\x01' + calibration
    return (b'\x76\x01' + cert + cert + overview + sig(1) + b'\x76\x02' + activities + sig(2)
            + b'\x76\x05' + technical + sig(5))

for fname, data in [('driver_card_g1.ddd', card(1, 1)), ('company_card_g1.ddd', card(4, 1)), ('workshop_card_g2.ddd', card(2, 2)), ('vehicle_unit_g1.ddd', vu())]:
    open(os.path.join(here, fname), 'wb').write(data)
