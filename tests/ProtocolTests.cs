namespace NORSALIO.Tests
{
    using System;
    using System.Linq;
    using NORSALIO.ControlModel;
    using Xunit;

    public class ProtocolTests
    {
        private static byte[] Hex(string hex)
        {
            return hex.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        }

        [Fact]
        public void Protocol1PacketsCarryTheInvertedSum()
        {
            // The checksum is the inverted low byte of the sum from the ID on: 01+04+02+2B+01 =
            // 0x33, inverted to 0xCC.
            Assert.Equal(Hex("FF FF 01 04 02 2B 01 CC"), DynamixelModel.MakePacket(1, DynamixelModel.READ, 0x2B, 1));
            // 01+03+00+20 = 0x24, inverted to 0xDB. A wrong checksum, ID or length gives null.
            Assert.Equal(new byte[] { 0x20 }, DynamixelModel.ParseStatus(Hex("FF FF 01 03 00 20 DB"), 1));
            Assert.Null(DynamixelModel.ParseStatus(Hex("FF FF 01 03 00 20 DC"), 1));
            Assert.Null(DynamixelModel.ParseStatus(Hex("FF FF 01 03 00 20 DB"), 2));
            Assert.Null(DynamixelModel.ParseStatus(Hex("FF FF 01 04 00 20 DB"), 1));
        }

        [Fact]
        public void Protocol2PacketsCarryTheCrcAndStuffing()
        {
            Assert.Equal(Hex("FF FF FD 00 01 03 00 01 19 4E"), Dynamixel2Model.MakePacket(1, Dynamixel2Model.PING));
            // The result is the parameters after the error byte, with the ID given out.
            Assert.Equal(Hex("06 04 26"), Dynamixel2Model.ParseStatus(Hex("FF FF FD 00 01 07 00 55 00 06 04 26 65 5D"), out var id));
            Assert.Equal(1, id);
            Assert.Null(Dynamixel2Model.ParseStatus(Hex("FF FF FD 00 01 07 00 55 00 06 04 26 65 5E"), out id));

            // An FD is added after each FF FF FD in the parameters; Skip(8) jumps over the header,
            // ID, length and instruction.
            var stuffed = Dynamixel2Model.MakePacket(1, Dynamixel2Model.WRITE, 0xFF, 0xFF, 0xFD, 0x01);
            Assert.Equal(Hex("FF FF FD FD 01"), stuffed.Skip(8).Take(5));
            var status = Hex("FF FF FD 00 01 08 00 55 00 FF FF FD FD 00 00");
            // The CRC covers all but its own two bytes and is stored low byte first. Parsing then
            // removes the stuffing.
            var crc = Dynamixel2Model.CRC(status, status.Length - 2);
            status[13] = (byte)crc;
            status[14] = (byte)(crc >> 8);
            Assert.Equal(Hex("FF FF FD"), Dynamixel2Model.ParseStatus(status, out id));
        }

        [Fact]
        public void BroadcastPingGathersEveryAnswer()
        {
            using (var bus = new Bus("/dev/ttyUSB76", "XL-320:3:1000000:30", "XL-320:7:1000000:31", "XL-320:9:57600:30"))
            {
                Assert.Equal(PortStatus.Opend, SerialPortModel.Open(bus.Port));
                SerialPortModel.ChangeBaudNum(1000000);
                // Only the devices at 1000000 answer, each as ID, model number and version.
                Assert.Equal(new[] { "3 350 30", "7 350 31" }, Dynamixel2Model.BroadcastPing().Select(d => string.Join(" ", d)));
                SerialPortModel.Close();
            }
        }
    }
}
