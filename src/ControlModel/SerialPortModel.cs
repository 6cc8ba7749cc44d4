namespace NORSALIO.ControlModel
{
    using System;
    using System.Diagnostics;
    using System.IO.Ports;

    public enum PortStatus
    {
        Opend,
        IsUsing,
        Unknown
    }

    /// <summary>
    /// The one serial port of the bus. Every exchange on it holds m_Lock.
    /// </summary>
    public static class SerialPortModel
    {
        public static SerialPort m_Port;
        public static readonly object m_Lock = new object();

        public static PortStatus Open(string name)
        {
            lock (m_Lock)
            {
                Close();
                try
                {
                    m_Port = new SerialPort(name, 57600);
                    m_Port.Open();
                    return PortStatus.Opend;
                }
                catch (UnauthorizedAccessException)
                {
                    m_Port = null;
                    return PortStatus.IsUsing;
                }
                catch (Exception)
                {
                    m_Port = null;
                    return PortStatus.Unknown;
                }
            }
        }

        public static void Close()
        {
            lock (m_Lock)
            {
                try
                {
                    m_Port?.Close();
                }
                catch (Exception)
                {
                }
                m_Port = null;
            }
        }

        public static void ChangeBaudNum(int baud)
        {
            lock (m_Lock)
            {
                if (m_Port != null && m_Port.IsOpen && m_Port.BaudRate != baud)
                {
                    m_Port.BaudRate = baud;
                }
            }
        }

        /// <summary>
        /// The wait for an answer of the given length: a few milliseconds plus its time on the wire.
        /// </summary>
        internal static int Timeout(int answerLength)
        {
            return 5 + (answerLength + 10) * 10000 / m_Port.BaudRate;
        }

        /// <summary>
        /// Sends a packet after dropping what an earlier answer left behind. False when no port is open.
        /// </summary>
        internal static bool Send(byte[] packet)
        {
            if (m_Port == null || !m_Port.IsOpen)
            {
                return false;
            }
            m_Port.DiscardInBuffer();
            m_Port.Write(packet, 0, packet.Length);
            return true;
        }

        /// <summary>
        /// Reads count bytes, or null when they do not all come within timeout milliseconds.
        /// </summary>
        internal static byte[] Receive(int count, int timeout)
        {
            var buffer = new byte[count];
            var got = 0;
            var watch = Stopwatch.StartNew();
            while (got < count)
            {
                var left = timeout - (int)watch.ElapsedMilliseconds;
                if (left <= 0)
                {
                    return null;
                }
                m_Port.ReadTimeout = left;
                try
                {
                    got += m_Port.Read(buffer, got, count - got);
                }
                catch (TimeoutException)
                {
                    return null;
                }
            }
            return buffer;
        }
    }
}
