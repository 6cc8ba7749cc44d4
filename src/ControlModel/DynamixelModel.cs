/*
 * Protocol 1.0 counterpart of Dynamixel2Model. Ping, Read and Write each send one packet through
 * Transfer and parse a single reply with ParseStatus. Anything sent to ID 254 returns at once
 * without waiting. Port errors close the port and raise COMPortClosed with the exception message.
 */
namespace NORSALIO.ControlModel
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Protocol 1.0: FF FF, ID, length, instruction, parameters, inverted-sum checksum.
    /// </summary>
    public static class DynamixelModel
    {
        public const byte BroadcastID = 254;
        public const byte PING = 1, READ = 2, WRITE = 3;

        public class COMPortClosedEventArgs : EventArgs
        {
            public COMPortClosedEventArgs(string errMessage)
            {
                ErrMessage = errMessage;
            }

            public string ErrMessage { get; }
        }

        public static event EventHandler<COMPortClosedEventArgs> COMPortClosed;

        public static byte[] MakePacket(byte id, byte instruction, params byte[] parameters)
        {
            // The length byte counts the instruction, the parameters and the checksum. A 3-byte
            // read at 0 for ID 1 is FF FF 01 04 02 00 03 F5.
            var packet = new byte[] { 0xFF, 0xFF, id, (byte)(parameters.Length + 2), instruction }.Concat(parameters).ToList();
            packet.Add(CheckSum(packet.ToArray(), packet.Count));
            return packet.ToArray();
        }

        /// <summary>
        /// The parameters of a status packet from id, or null when the packet is broken.
        /// </summary>
        public static byte[] ParseStatus(byte[] packet, byte id)
        {
            // The reply's ID must match, and its length byte must equal the bytes after it. Six
            // bytes is the minimum: two header bytes, ID, length, error and checksum.
            if (packet == null || packet.Length < 6 || packet[0] != 0xFF || packet[1] != 0xFF || packet[2] != id
                || packet[3] != packet.Length - 4 || packet[packet.Length - 1] != CheckSum(packet, packet.Length - 1))
            {
                return null;
            }
            // Skips the header, ID, length and error bytes, and leaves out the checksum.
            return packet.Skip(5).Take(packet.Length - 6).ToArray();
        }

        public static bool Ping(int id)
        {
            // A ping reply carries no data, so a valid reply is an empty array and only null means
            // no answer.
            return Transfer((byte)id, PING, 0) != null;
        }

        public static byte[] Read(int id, int address, int length)
        {
            // Address and length are cast to byte, so only their low 8 bits are sent.
            return Transfer((byte)id, READ, length, (byte)address, (byte)length);
        }

        /// <summary>
        /// Writes data at address; a broadcast write (ID 254) gets no answer and is done once sent.
        /// </summary>
        public static bool Write(int id, int address, byte[] data)
        {
            return Transfer((byte)id, WRITE, 0, new[] { (byte)address }.Concat(data).ToArray()) != null;
        }

        private static byte CheckSum(byte[] packet, int end)
        {
            var sum = 0;
            // The sum starts at the ID, skipping FF FF, and only the low byte of its inverse is
            // kept.
            for (var i = 2; i < end; i++)
            {
                sum += packet[i];
            }
            return (byte)~sum;
        }

        private static byte[] Transfer(byte id, byte instruction, int answerLength, params byte[] parameters)
        {
            string error;
            lock (SerialPortModel.m_Lock)
            {
                try
                {
                    if (!SerialPortModel.Send(MakePacket(id, instruction, parameters)))
                    {
                        return null;
                    }
                    // Any instruction to ID 254, including a ping, returns an empty array without
                    // reading.
                    if (id == BroadcastID)
                    {
                        return new byte[0];
                    }
                    // The reply should be exactly answerLength + 6 bytes. A 3-byte read waits for
                    // 9 bytes, about 5 + 190000/57600 = 8 ms at 57600.
                    var answer = SerialPortModel.Receive(answerLength + 6, SerialPortModel.Timeout(answerLength + 6));
                    return ParseStatus(answer, id);
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                {
                    SerialPortModel.Close();
                    error = ex.Message;
                }
            }
            // The event fires after this method's lock block; callers holding m_Lock still hold
            // it.
            COMPortClosed?.Invoke(null, new COMPortClosedEventArgs(error));
            return null;
        }
    }
}
