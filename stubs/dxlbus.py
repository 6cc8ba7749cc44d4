#!/usr/bin/env python3
"""Stand-in for the servo bus (a device): a pseudo-terminal linked as a serial port name, playing the
devices given on the command line, each with the memory of its control table. It answers protocol 1.0
and 2.0 ping, read, write and broadcast write, the protocol 2.0 broadcast ping, and the bootloader at
57600 baud ('#', then L(oad) or C(alibrate)). A device answers only at its own baud (within 3 %), read
from the pseudo-terminal with TCGETS2.

usage: dxlbus.py [--port /dev/ttyUSB0] MODEL:ID:BAUD:FIRMWARE ...   e.g. AX-12A:1:57600:18
"""
import atexit, fcntl, os, pty, select, signal, struct, sys, termios, tty

MODELS = {"AX-12A": (12, 1), "XL-320": (350, 2)}
XL_BAUDS = [9600, 57600, 115200, 1000000]
TCGETS2, BOTHER, BOOT_BAUD = 0x802C542A, 0o010000, 57600
SPEEDS = {getattr(termios, n): int(n[1:]) for n in dir(termios) if n[0] == "B" and n[1:].isdigit()}


class Device:
    def __init__(self, spec):
        model, id, baud, firmware = spec.split(":")
        self.number, self.protocol = MODELS[model]
        self.memory = bytearray(128)
        self.memory[0:3] = struct.pack("<HB", self.number, int(firmware))
        self.memory[3] = int(id)
        self.memory[4] = round(2000000 / int(baud)) - 1 if self.protocol == 1 else XL_BAUDS.index(int(baud))

    def baud(self):
        value = self.memory[4]
        return 2000000 / (value + 1) if self.protocol == 1 else XL_BAUDS[min(value, 3)]


def crc16(data):
    crc = 0
    for b in data:
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x8005 if crc & 0x8000 else crc << 1) & 0xFFFF
    return crc


def stuff(body):
    out = bytearray()
    for b in body:
        out.append(b)
        if out[-3:] == b"\xff\xff\xfd":
            out.append(0xFD)
    return bytes(out)


def unstuff(body):
    out = bytearray()
    for b in body:
        if b == 0xFD and out[-3:] == b"\xff\xff\xfd":
            continue
        out.append(b)
    return bytes(out)


def status1(id, params=b""):
    body = bytes([id, len(params) + 2, 0]) + params
    return b"\xff\xff" + body + bytes([~sum(body) & 0xFF])


def status2(id, params=b""):
    body = stuff(b"\x55\x00" + params)
    packet = b"\xff\xff\xfd\x00" + bytes([id]) + struct.pack("<H", len(body) + 2) + body
    return packet + struct.pack("<H", crc16(packet))


class Bus:
    def __init__(self, port, specs):
        self.master, self.slave = pty.openpty()
        tty.setraw(self.slave)
        self.port = port
        if os.path.lexists(port):
            os.remove(port)
        os.symlink(os.ttyname(self.slave), port)
        atexit.register(lambda: os.path.islink(port) and os.remove(port))
        self.devices = [Device(s) for s in specs]
        self.buffer = bytearray()
        self.addressed = self.devices[0] if self.devices else None
        self.booting = None

    def port_baud(self):
        t = struct.unpack("4I20B2I", fcntl.ioctl(self.master, TCGETS2, bytes(44)))
        return t[-1] if t[2] & termios.CBAUD == BOTHER else SPEEDS.get(t[2] & termios.CBAUD, 0)

    def here(self, protocol, id):
        baud = self.port_baud()
        return [d for d in self.devices if d.protocol == protocol and abs(d.baud() - baud) <= 0.03 * d.baud()
                and (id == 254 or d.memory[3] == id)]

    def run(self):
        while True:
            select.select([self.master], [], [])
            self.buffer += os.read(self.master, 4096)
            while self.buffer and self.step():
                pass

    def step(self):
        """Handles what stands at the start of the buffer; False when more bytes are needed."""
        buf = self.buffer
        if buf[0] == ord("#") and self.addressed and abs(self.port_baud() - BOOT_BAUD) <= 0.03 * BOOT_BAUD:
            self.booting = self.booting or self.addressed
            os.write(self.master, b"BOOT %d %d\n" % (self.booting.number, self.booting.memory[2]))
        elif self.booting:
            return self.boot(buf)
        elif buf[:2] == b"\xff\xff" and len(buf) >= 4 and buf[2] == 0xFD and buf[3] == 0:
            if len(buf) < 7 or len(buf) < 7 + buf[5] + (buf[6] << 8):
                return False
            end = 7 + buf[5] + (buf[6] << 8)
            if crc16(buf[:end - 2]) == buf[end - 2] + (buf[end - 1] << 8):
                self.instruction(2, buf[4], buf[7], unstuff(buf[8:end - 2]))
            del buf[:end]
            return True
        elif buf[:2] == b"\xff\xff":
            if len(buf) < 4 or len(buf) < 4 + buf[3]:
                return False
            end = 4 + buf[3]
            if ~sum(buf[2:end - 1]) & 0xFF == buf[end - 1]:
                self.instruction(1, buf[2], buf[4], bytes(buf[5:end - 1]))
            del buf[:end]
            return True
        elif len(buf) == 1 and buf[0] == 0xFF:
            return False
        del buf[:1]
        return True

    def instruction(self, protocol, id, instruction, params):
        status = status1 if protocol == 1 else status2
        for device in self.here(protocol, id):
            self.addressed = device
            address, data = int.from_bytes(params[:protocol], "little"), params[protocol:]
            if instruction == 1 and protocol == 1:
                answer = status(id)
            elif instruction == 1:
                answer = status(device.memory[3], bytes(device.memory[0:3]))
            elif instruction == 2:
                length = data[0] + (data[1] << 8 if protocol == 2 else 0)
                answer = status(id, bytes(device.memory[address:address + length]))
            elif instruction == 3:
                answer = status(id)
                device.memory[address:address + len(data)] = data
            else:
                continue
            if id != 254 or instruction == 1:
                os.write(self.master, answer)

    def boot(self, buf):
        """The bootloader: L(oad) with length, image and sum, or C(alibrate); either ends it."""
        device, size, command = self.booting, 1, buf[0]
        if command == ord("L"):
            if len(buf) < 5 or len(buf) < 6 + struct.unpack("<I", buf[1:5])[0]:
                return False
            image = bytes(buf[5:5 + struct.unpack("<I", buf[1:5])[0]])
            size = 6 + len(image)
            good = sum(image) & 0xFF == buf[5 + len(image)] and struct.unpack("<H", image[:2])[0] == device.number
            if good:
                device.memory[2] = image[2]
            os.write(self.master, b"OK\n" if good else b"NG\n")
        elif command == ord("C"):
            os.write(self.master, b"OK\n")
        if command in b"LC":
            self.booting = None
        del buf[:size]
        return True


if __name__ == "__main__":
    args = sys.argv[1:]
    port = "/dev/ttyUSB0"
    if args[:1] == ["--port"]:
        port, args = args[1], args[2:]
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    bus = Bus(port, args)
    print("dxlbus: %s with %d device(s)" % (port, len(bus.devices)), flush=True)
    bus.run()
