#!/usr/bin/env python3
"""Stand-in for the motion-control board, a device that can't be had here.

Written from SerialPortManager's side of the protocol. It starts a socat pty pair, links the
program's end as /dev/ttyUSB0 (or the path given) and sits on the other end:
- frames are 0x55 0xAA, type, length, data, CRC-16 (0xA001 reflected, 0xFFFF start, low byte
  first); a frame with a bad CRC is dropped;
- every command frame (type 0x01) gets an ACK (0x02: command, ACK_OK) and a RESULT (0x03:
  command, status, payload);
- 0x06 port discovery answers version 1, its MCU port, the echoed nonce, a challenge id and 12
  bytes; 0x07 port claim answers [MCU port, trace port] when the nonce, challenge id and 12 bytes
  come back, else RES_FAIL; other commands answer RES_OK with no payload;
- a heartbeat (0x04, command 0x00, SerialPortManager's default HeartbeatCommand) goes out every
  500 ms.
Usage: python3 stubs/controller.py [LINK]    (needs root for /dev, and socat)
"""
import os
import select
import signal
import struct
import subprocess
import sys
import tempfile
import time

MCU_PORT, TRACE_PORT = 1, 2
HEARTBEAT_COMMAND = 0x00
ACK_OK, RES_OK, RES_FAIL = 0, 0, 1


def crc16(data):
    crc = 0xFFFF
    for byte in data:
        crc ^= byte
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


class Controller:
    def __init__(self, fd):
        self.fd = fd
        self.buffer = b""
        self.discovery = None  # nonce, challenge id and 12 bytes of the last discovery

    def send(self, frame_type, data):
        body = bytes([frame_type, len(data)]) + bytes(data)
        try:
            os.write(self.fd, b"\x55\xaa" + body + struct.pack("<H", crc16(body)))
        except BlockingIOError:
            pass  # nobody reads the port: the frame is lost, as on a wire

    def feed(self, chunk):
        self.buffer += chunk
        while len(self.buffer) >= 6:
            if self.buffer[:2] != b"\x55\xaa":
                self.buffer = self.buffer[1:]
                continue
            total = 6 + self.buffer[3]
            if len(self.buffer) < total:
                return
            frame, self.buffer = self.buffer[:total], self.buffer[total:]
            if struct.unpack("<H", frame[-2:])[0] == crc16(frame[2:-2]) and frame[2] == 0x01 and frame[3] >= 1:
                self.command(frame[4], frame[5:-2])

    def command(self, cmd, param):
        self.send(0x02, [cmd, ACK_OK])
        status, payload = RES_OK, b""
        if cmd == 0x06:
            self.discovery = param[4:8] + os.urandom(16)
            payload = bytes([1, MCU_PORT]) + self.discovery
        elif cmd == 0x07:
            if self.discovery is not None and param == b"MTGC" + self.discovery:
                payload = bytes([MCU_PORT, TRACE_PORT])
            else:
                status = RES_FAIL
        self.send(0x03, bytes([cmd, status]) + payload)


def main():
    link = sys.argv[1] if len(sys.argv) > 1 else "/dev/ttyUSB0"
    own_end = os.path.join(tempfile.mkdtemp(), "controller")
    socat = subprocess.Popen(["socat", f"pty,raw,echo=0,link={link}", f"pty,raw,echo=0,link={own_end}"])
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        while not (os.path.exists(own_end) and os.path.exists(link)):
            if socat.poll() is not None:
                sys.exit("socat failed")
            time.sleep(0.05)
        fd = os.open(own_end, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        controller = Controller(fd)
        print(f"controller stand-in on {link}", flush=True)
        next_heartbeat = time.monotonic()
        while True:
            if time.monotonic() >= next_heartbeat:
                controller.send(0x04, [HEARTBEAT_COMMAND])
                next_heartbeat += 0.5
            ready, _, _ = select.select([fd], [], [], max(0.0, next_heartbeat - time.monotonic()))
            if ready:
                controller.feed(os.read(fd, 4096))
    finally:
        socat.terminate()


if __name__ == "__main__":
    main()
