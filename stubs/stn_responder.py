#!/usr/bin/env python3
"""Stand-in for an ELM327-compatible STN11xx CAN adapter on a serial port.

Usage: python3 stubs/stn_responder.py /tmp/ttySTN
It opens a pseudo-terminal, links the given path to it and answers, as the adapter does, the
commands that Connect_STN, Form_Filter, Start/Stop and the send button of 001_CanMonitor write:
ATZ, ATE, ATH, ATCAF, AT SP, ATSH, ATCP, STBRT, STBR (then the lone CR), STI, ATI, ST FCP/FCB/FCFC,
STFAP/STFAB, ST M and data lines; anything else gets "?". Every answer ends with the ">" prompt.
The bus it listens to carries 0x7E8, 0x123 and the 29-bit 0x18DAF110, 20 frames a second made
from its clock; ST M prints those that pass the filters until any byte arrives. A data line goes
out under the current header, and a single-frame request to 0x7DF/0x7E0 (0x18DB33F1/0x18DA10F1)
is answered from 0x7E8 (0x18DAF110); a request to any other 11-bit header gets that ECU's
positive answer from the header + 8, and other 29-bit headers get NO DATA.
Mono's SerialPort needs stubs/build/ptyserial.so preloaded to open the pty.
"""
import os
import select
import signal
import sys
import time
import tty

BANNER = "ELM327 v1.4b"
STN_ID = "STN1110 v4.2.0"
HEX = set("0123456789ABCDEF")


def is_hex(s):
    return s != "" and set(s) <= HEX


class Adapter:
    def __init__(self, fd):
        self.fd = fd
        self.t0 = time.monotonic()
        self.line = ""
        self.last = ""
        self.skip = False        # discarding the rest of the line that stopped ST M
        self.monitor = None      # bus time (ms) of the next frame while ST M runs
        self.switch = None       # (new speed, deadline) after STBR
        self.reset()

    def reset(self):
        self.echo, self.headers, self.caf = True, False, True
        self.protocol, self.stbrt, self.baud = 0, 75, 38400
        self.sh11, self.sh29, self.cp = 0x7DF, 0xDB33F1, 0x18
        self.filters = []        # (pass?, 29-bit?, pattern, mask)

    def ms(self):
        return int((time.monotonic() - self.t0) * 1000)

    def write(self, text):
        try:
            os.write(self.fd, text.encode())
        except BlockingIOError:
            self.monitor = None  # nobody reads: the adapter's buffer is full
        except OSError:
            pass

    # --- the bus -------------------------------------------------------------------------
    @staticmethod
    def frame_at(tick):
        """The frame the other nodes put on the bus at 50 ms tick number tick."""
        ms = tick * 50
        if tick % 2 == 0:
            return 0x7E8, [3, 0x41, 0x0D, ms // 100 % 256]
        if tick % 4 == 1:
            d = [tick % 256, ms >> 24 & 255, ms >> 16 & 255, ms >> 8 & 255, ms & 255, 0, 0]
            x = 0
            for b in d:
                x ^= b
            return 0x123, d + [x]
        rpm = (800 + ms // 10 % 3000) * 4
        return 0x18DAF110, [4, 0x41, 0x0C, rpm >> 8, rpm & 255]

    def passes(self, ident):
        ext = ident > 0x7FF
        hits = [p for p, x, pat, mask in self.filters if x == ext and ident & mask == pat & mask]
        return True in hits and False not in hits

    def show(self, ident, data):
        head = ""
        if self.headers:
            head = ("%03X " % ident) if ident <= 0x7FF else " ".join(
                "%02X" % (ident >> s & 255) for s in (24, 16, 8, 0)) + " "
        return head + " ".join("%02X" % b for b in data)

    @staticmethod
    def reply(ident, data):
        """An ECU's answer to a single-frame request. On the OBD addresses service 01 gives the
        PID and a value from the clock, any other service a negative response (7F, service, 11).
        Any other 11-bit header is an ECU that answers from the header + 8 with its positive
        response: the service + 0x40, then the request's parameter bytes."""
        to = {0x7DF: 0x7E8, 0x7E0: 0x7E8, 0x18DB33F1: 0x18DAF110, 0x18DA10F1: 0x18DAF110}.get(ident)
        if (to is None and ident > 0x7FF) or len(data) < 2 or not 1 <= data[0] <= len(data) - 1:
            return None
        if to is None:
            return ident + 8, [data[0], data[1] + 0x40] + data[2:data[0] + 1]
        if data[1] == 0x01 and data[0] >= 2:
            return to, [3, 0x41, data[2], (int(time.monotonic() * 10) + data[2]) % 256]
        return to, [3, 0x7F, data[1], 0x11]

    # --- commands ------------------------------------------------------------------------
    def command(self, cmd):
        """The answer to one line, without the prompt; None for a line that is not answered."""
        c = "".join(cmd.split()).upper()
        if c == "":
            return self.command(self.last) if self.last else ""
        self.last = cmd
        if c == "ATZ":
            self.reset()
            return "\r" + BANNER
        if c in ("ATI", "STI"):
            return BANNER if c == "ATI" else STN_ID
        for name, attr in (("ATE", "echo"), ("ATH", "headers"), ("ATCAF", "caf")):
            if c in (name + "0", name + "1"):
                setattr(self, attr, c.endswith("1"))
                return "OK"
        if c.startswith("ATSP") and len(c) == 5 and c[4] in "0123456789ABC":
            self.protocol = int(c[4], 16)
            return "OK"
        if c.startswith("ATSH") and is_hex(c[4:]) and len(c) - 4 in (3, 6, 8):
            v = int(c[4:], 16)
            if len(c) == 7:
                self.sh11 = v & 0x7FF
            elif len(c) == 10:
                self.sh29 = v
            else:
                self.cp, self.sh29 = v >> 24 & 0x1F, v & 0xFFFFFF
            return "OK"
        if c.startswith("ATCP") and is_hex(c[4:]) and len(c) == 6 and int(c[4:], 16) <= 0x1F:
            self.cp = int(c[4:], 16)
            return "OK"
        if c.startswith("STBRT") and c[5:].isdigit():
            self.stbrt = int(c[5:])
            return "OK"
        if c.startswith("STBR") and c[4:].isdigit() and 9600 <= int(c[4:]) <= 10000000:
            self.switch = (int(c[4:]), time.monotonic() + self.stbrt / 1000)
            return None
        if c in ("STFCP", "STFCB", "STFCFC"):
            kind = {"STFCP": True, "STFCB": False}.get(c)
            self.filters = [f for f in self.filters if f[0] != kind]
            return "OK"
        if c[:5] in ("STFAP", "STFAB") and c.count(",") == 1:
            pat, mask = c[5:].split(",")
            if is_hex(pat) and is_hex(mask):
                self.filters.append((c[4] == "P", len(pat) > 4, int(pat, 16), int(mask, 16)))
                return "OK"
        if c == "STM":
            self.monitor = self.ms() // 50 * 50 + 50
            return None
        if is_hex(c) and len(c) % 2 == 0:
            data = [int(c[i:i + 2], 16) for i in range(0, len(c), 2)]
            if self.caf:
                data = [len(data)] + data
            if len(data) > 8:
                return "?"
            ext = self.protocol in (7, 9, 0xA)
            r = self.reply(self.cp << 24 | self.sh29 if ext else self.sh11, data)
            if r and self.caf and not self.headers:
                r = r[0], r[1][1:]  # formatted without headers: the length byte is not shown
            return self.show(*r) if r else "NO DATA"
        return "?"

    def feed(self, data):
        for ch in data.decode("latin-1"):
            if self.monitor is not None:
                self.monitor, self.skip = None, ch != "\r"
                self.write("STOPPED\r\r>")
                continue
            if self.skip:
                self.skip = ch != "\r"
                continue
            if ch == "\n":
                continue
            if ch != "\r":
                self.line += ch
                continue
            line, self.line = self.line, ""
            if self.switch:
                # the CR at the new speed: take it and give the ID at that speed
                self.baud, self.switch = self.switch[0], None
                self.write(BANNER + "\r\r>")
                continue
            if self.echo:
                self.write(line + "\r")
            answer = self.command(line)
            if answer is not None:
                self.write(answer + "\r\r>")
            elif self.switch:
                self.write("OK\r")

    def tick(self):
        if self.switch and time.monotonic() >= self.switch[1]:
            self.switch = None   # no CR at the new speed: back to the old one
            self.write("\r>")
        while self.monitor is not None and self.monitor <= self.ms():
            ident, data = self.frame_at(self.monitor // 50)
            self.monitor += 50
            if self.passes(ident):
                self.write(self.show(ident, data) + "\r")

    def timeout(self):
        waits = [1.0]
        if self.monitor is not None:
            waits.append(max(0, self.monitor - self.ms()) / 1000)
        if self.switch:
            waits.append(max(0, self.switch[1] - time.monotonic()))
        return min(waits)


def main():
    if len(sys.argv) != 2:
        sys.exit("usage: stn_responder.py LINK_PATH")
    link = sys.argv[1]
    master, slave = os.openpty()
    tty.setraw(slave)
    os.set_blocking(master, False)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(os.ttyname(slave), link)
    print("STN stand-in on %s -> %s" % (link, os.ttyname(slave)), flush=True)
    adapter = Adapter(master)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        while True:
            ready, _, _ = select.select([master], [], [], adapter.timeout())
            if ready:
                adapter.feed(os.read(master, 1024))
            adapter.tick()
    except KeyboardInterrupt:
        pass
    finally:
        os.unlink(link)


if __name__ == "__main__":
    main()
