/*
 * Builds and checks protocol 2.0 packets over SerialPortModel. Ping, BroadcastPing, Read and Write
 * all go through Transfer, which sends a packet from MakePacket, then reads a 7-byte header and
 * the remainder it announces, checked by ParseStatus. Broadcasts other than ping return as soon as
 * they are sent; a broadcast ping keeps collecting answers. A port error closes the port and
 * raises COMPortClosed with the error message.
 */
namespace NORSALIO.ControlModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Protocol 2.0: FF FF FD 00, ID, length (2 bytes), instruction, parameters, CRC-16, with byte stuffing.
    /// </summary>
    public static class Dynamixel2Model
    {
        public const byte BroadcastID = 254;
        public const byte PING = 1, READ = 2, WRITE = 3, STATUS = 0x55;

        public class COMPortClosedEventArgs : EventArgs
        {
            public COMPortClosedEventArgs(string errMessage)
            {
                ErrMessage = errMessage;
            }

            public string ErrMessage { get; }
        }

        public static event EventHandler<COMPortClosedEventArgs> COMPortClosed;

        /// <summary>
        /// This is a CRC-16 with polynomial 0x8005, initial value 0, MSB first and no reflection,
        /// over the first length bytes including the header.
        /// </summary>
        public static ushort CRC(byte[] data, int length)
        {
            ushort crc = 0;
            for (var i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x8005) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        public static byte[] MakePacket(byte id, byte instruction, params byte[] parameters)
        {
            var body = new List<byte> { instruction };
            foreach (var b in parameters)
            {
                body.Add(b);
                // After each FF FF FD in the body an extra FD is added, so instruction 03 with
                // parameters FF FF FD becomes 03 FF FF FD FD.
                if (b == 0xFD && body.Count >= 3 && body[body.Count - 2] == 0xFF && body[body.Count - 3] == 0xFF)
                {
                    body.Add(0xFD);
                }
            }
            // The length counts the instruction, the stuffed parameters and the two CRC bytes. A
            // ping body of one byte gives 3.
            var length = body.Count + 2;
            var packet = new List<byte> { 0xFF, 0xFF, 0xFD, 0x00, id, (byte)length, (byte)(length >> 8) };
            packet.AddRange(body);
            // The CRC covers everything from the first FF to the last body byte and is appended
            // low byte first.
            var crc = CRC(packet.ToArray(), packet.Count);
            packet.Add((byte)crc);
            packet.Add((byte)(crc >> 8));
            return packet.ToArray();
        }

        /// <summary>
        /// The ID and the unstuffed parameters of a status packet, or null when the packet is broken.
        /// </summary>
        public static byte[] ParseStatus(byte[] packet, out byte id)
        {
            // The id output is set before validation, so a broken packet of 11 or more bytes still
            // reports its ID byte.
            id = packet == null || packet.Length < 11 ? (byte)0 : packet[4];
            // The shortest valid packet is 11 bytes: a 7-byte header, instruction, error and 2 CRC
            // bytes. The length field must equal the bytes after it, and byte 7 must be the status
            // instruction.
            if (packet == null || packet.Length < 11 || packet[0] != 0xFF || packet[1] != 0xFF || packet[2] != 0xFD
                || packet[3] != 0 || packet[5] + (packet[6] << 8) != packet.Length - 7 || packet[7] != STATUS
                || CRC(packet, packet.Length - 2) != packet[packet.Length - 2] + (packet[packet.Length - 1] << 8))
            {
                return null;
            }
            var parameters = new List<byte>();
            // Reading starts at 9, past the instruction and error bytes. An FD following FF FF FD
            // is the stuffed byte and is dropped.
            for (var i = 9; i < packet.Length - 2; i++)
            {
                if (!(packet[i] == 0xFD && packet[i - 1] == 0xFD && packet[i - 2] == 0xFF && packet[i - 3] == 0xFF))
                {
                    parameters.Add(packet[i]);
                }
            }
            return parameters.ToArray();
        }

        public static bool Ping(int id)
        {
            // An answerLength of 3 sizes the wait for the model and firmware bytes in a ping
            // reply.
            return Transfer((byte)id, PING, 3).Count > 0;
        }

        /// <summary>
        /// Pings every ID at once; each answer gives {ID, model number, firmware version}.
        /// </summary>
        public static List<int[]> BroadcastPing()
        {
            // Each answer is {ID, model low, model high, firmware}; for example, {1, 0x06, 0x04,
            // 0x2A} gives {1, 1030, 42}.
            return Transfer(BroadcastID, PING, 3).Select(a => new[] { a[0], a[1] + (a[2] << 8), a[3] }).ToList();
        }

        public static byte[] Read(int id, int address, int length)
        {
            // Address and length are sent little-endian. The answer's leading ID is dropped, and
            // the result is null when no matching answer came.
            return Transfer((byte)id, READ, length, (byte)address, (byte)(address >> 8), (byte)length, (byte)(length >> 8))
                .Select(a => a.Skip(1).ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// Writes data at address; a broadcast write gets no answer and is done once sent.
        /// </summary>
        public static bool Write(int id, int address, byte[] data)
        {
            // Count > 0 means either a status from the device or the broadcast marker.
            return Transfer((byte)id, WRITE, 0, new[] { (byte)address, (byte)(address >> 8) }.Concat(data).ToArray()).Count > 0;
        }

        /// <summary>
        /// Sends one instruction and gathers the answers, each as its ID followed by its parameters
        /// without the error byte. A broadcast write gets one empty answer once sent; a broadcast ping
        /// gathers answers until they stop coming.
        /// </summary>
        private static List<byte[]> Transfer(byte id, byte instruction, int answerLength, params byte[] parameters)
        {
            var answers = new List<byte[]>();
            string error;
            lock (SerialPortModel.m_Lock)
            {
                try
                {
                    if (!SerialPortModel.Send(MakePacket(id, instruction, parameters)))
                    {
                        return answers;
                    }
                    // A broadcast that is not a ping has no reply, so a one-byte marker is
                    // returned as its answer.
                    if (id == BroadcastID && instruction != PING)
                    {
                        answers.Add(new byte[1]);
                        return answers;
                    }
                    // For a ping, Timeout(17) at 57600 gives 5 + 270000/57600 = 9 ms; a broadcast
                    // multiplies that by 20, giving 180 ms.
                    var timeout = SerialPortModel.Timeout(2 * answerLength + 11) * (id == BroadcastID ? 20 : 1);
                    byte[] header;
                    // Each pass reads one answer, whose header carries the remaining length in
                    // bytes 5 and 6.
                    while ((header = SerialPortModel.Receive(7, timeout)) != null)
                    {
                        var rest = SerialPortModel.Receive(header[5] + (header[6] << 8), timeout);
                        var status = ParseStatus(rest == null ? null : header.Concat(rest).ToArray(), out var from);
                        // For a unicast request, a valid packet from any other ID is ignored.
                        if (status != null && (from == id || id == BroadcastID))
                        {
                            answers.Add(new[] { from }.Concat(status).ToArray());
                        }
                        // A unicast request stops after one packet. A broadcast ping continues
                        // until a header or body times out.
                        if (id != BroadcastID || rest == null)
                        {
                            break;
                        }
                    }
                    return answers;
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                {
                    SerialPortModel.Close();
                    error = ex.Message;
                }
            }
            COMPortClosed?.Invoke(null, new COMPortClosedEventArgs(error));
            // Answers gathered before the error are still returned.
            return answers;
        }
    }
}
