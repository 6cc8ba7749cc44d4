namespace NORSALIO.FirmwareManager
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;

    public enum FuncSelect
    {
        Update,
        Recovery,
        Calibration,
        Update_XL320,
        Recovery_XL320
    }

    /// <summary>
    /// Writes firmware through the device's bootloader at 57600 baud, or asks it to calibrate itself.
    /// Update works on the tree's m_UpdateList over its open port; the others open the port the user picks.
    /// </summary>
    public class FirmwareManagerMain : Form
    {
        public const int BootBaud = 57600;

        private readonly FuncSelect m_Func;
        private readonly DXLTreeView m_Tree;
        private readonly ComboBox m_Port = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox m_Model = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button m_Start = new Button { Dock = DockStyle.Top, Text = "Start" };
        private readonly ProgressBar m_Progress = new ProgressBar { Dock = DockStyle.Top };
        private readonly TextBox m_Log = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private readonly Button m_OK = new Button { Dock = DockStyle.Bottom, Text = "OK", Enabled = false };

        public FirmwareManagerMain(FuncSelect func, DXLTreeView tree)
        {
            m_Func = func;
            m_Tree = tree;
            Text = func.ToString().Replace('_', ' ');
            ClientSize = new System.Drawing.Size(400, 300);
            Controls.Add(m_Log);
            Controls.Add(m_Progress);
            Controls.Add(m_OK);
            m_OK.Click += (sender, e) => DialogResult = DialogResult.OK;

            // Update needs no port or model picker and starts as soon as the dialog shows.
            if (func == FuncSelect.Update)
            {
                Shown += (sender, e) => Run(UpdateList);
                return;
            }

            Controls.Add(m_Start);
            Controls.Add(m_Model);
            Controls.Add(m_Port);
            m_Port.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            m_Model.Items.AddRange(func == FuncSelect.Recovery ? DBControlModel.GetSupportDynamixelList() : new object[] { "XL-320" });
            m_Model.Visible = func != FuncSelect.Calibration;
            // -1 leaves nothing picked when the machine has no serial ports.
            m_Port.SelectedIndex = m_Port.Items.Count > 0 ? 0 : -1;
            m_Model.SelectedIndex = 0;
            m_Start.Click += (sender, e) => Run(PickedPort);
        }

        /// <summary>
        /// The low byte of the sum of the image bytes.
        /// </summary>
        public static byte CheckSum(byte[] image)
        {
            // Only the low 8 bits of the sum are kept: 0xFF + 0x01 + 0x01 = 0x101 gives 0x01.
            return (byte)image.Sum(b => b);
        }

        /// <summary>
        /// The newest firmware image of a model and the {model number, version} at its start.
        /// </summary>
        public static byte[] ReadImage(string model, out int[] info)
        {
            var ini = new cIni(EnvControlModel.GetEnviromentPath("DynamixelFirmware.txt"));
            var image = File.ReadAllBytes(EnvControlModel.GetEnviromentPath(ini.ReadValue(model, "FirmwareFile", "")));
            // The model number is stored low byte first: 0x0C, 0x00, 0x18 gives {12, 24}.
            info = new[] { image[0] + (image[1] << 8), image[2] };
            return image;
        }

        /// <summary>
        /// Sends '#' every 100 ms for at most 10 s; the device's {model number, version} from its
        /// "BOOT model version" line, or null when none answers.
        /// </summary>
        public static int[] EnterBootloader()
        {
            SerialPortModel.ChangeBaudNum(BootBaud);
            // 100 tries at 100 ms each give the user about 10 s to power-cycle the device.
            for (var i = 0; i < 100; i++)
            {
                SerialPortModel.Send(new[] { (byte)'#' });
                var line = ReadLine(100);
                if (line != null && line.StartsWith("BOOT "))
                {
                    // "BOOT 12 20" gives {12, 20}. A field that is not a number throws here, and
                    // Run logs the exception.
                    return line.Split(' ').Skip(1).Select(int.Parse).ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Loads an image: 'L', its length, the image and its sum byte. The device's answer, OK or NG,
        /// or null when it gives none.
        /// </summary>
        public static string LoadImage(byte[] image)
        {
            // The length goes as four bytes in BitConverter's machine byte order, between 'L' and
            // the image.
            SerialPortModel.Send(new[] { (byte)'L' }.Concat(BitConverter.GetBytes(image.Length)).Concat(image).Concat(new[] { CheckSum(image) }).ToArray());
            // The wait is 2 s plus the transfer time at 10 bits per byte. For example, a
            // 57600-byte image gives 2000 + 10000 = 12000 ms.
            return ReadLine(2000 + image.Length * 10000 / BootBaud);
        }

        public static string Calibrate()
        {
            SerialPortModel.Send(new[] { (byte)'C' });
            return ReadLine(10000);
        }

        /// <summary>
        /// The bytes up to '\n', each taken as one char, without the '\n'. The timeout applies to
        /// each byte, so a whole line can take longer. The result is null if any byte times out,
        /// even after part of a line has arrived.
        /// </summary>
        private static string ReadLine(int timeout)
        {
            var line = new StringBuilder();
            byte[] b;
            while ((b = SerialPortModel.Receive(1, timeout)) != null && b[0] != '\n')
            {
                line.Append((char)b[0]);
            }
            return b == null ? null : line.ToString();
        }

        /// <summary>
        /// The work runs on a background thread so the dialog stays responsive and the thread never
        /// keeps the process alive. OK is enabled once the work ends, whether or not it failed.
        /// </summary>
        private void Run(Action work)
        {
            m_Start.Enabled = false;
            new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    Log(ex.Message);
                }
                Post(() =>
                {
                    m_Start.Enabled = true;
                    m_OK.Enabled = true;
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs action on the UI thread, unless the dialog has been closed meanwhile.
        /// </summary>
        private void Post(Action action)
        {
            try
            {
                // BeginInvoke throws InvalidOperationException once the window handle is gone, so
                // late updates from the worker are dropped.
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void Log(string text)
        {
            Post(() => m_Log.AppendText(text + Environment.NewLine));
        }

        private void Step(int value, int maximum)
        {
            Post(() =>
            {
                m_Progress.Maximum = maximum;
                m_Progress.Value = value;
            });
        }

        private void UpdateList()
        {
            // The list is copied on the tree's thread, so later changes to it do not affect this
            // loop.
            var nodes = (TreeNode[])m_Tree.Invoke((Func<TreeNode[]>)(() => m_Tree.m_UpdateList.ToArray()));
            for (var i = 0; i < nodes.Length; i++)
            {
                var info = (int[])nodes[i].Tag;
                // A device node's grandparent is its baud node, whose Name is the baud number.
                var baud = int.Parse((string)m_Tree.Invoke((Func<string>)(() => nodes[i].Parent.Parent.Name)));
                // The lock is held across the baud change, the read, the bootload and the restore,
                // so no other holder of m_Lock can use the port in between.
                lock (SerialPortModel.m_Lock)
                {
                    SerialPortModel.ChangeBaudNum(baud);
                    // A failed read falls back to the version stored in the node.
                    var version = DXLTreeView.Read(info, 2, 1);
                    var model = DBControlModel.GetModelName(info[1]);
                    Log($"ID {info[0]} {model}: v{(version == null ? info[2] : version[0])}");
                    Bootload(model, false);
                    // EnterBootloader switched the port to BootBaud, so the tree's baud is set
                    // back here.
                    SerialPortModel.ChangeBaudNum(baud);
                }
                Step(i + 1, nodes.Length);
            }
        }

        private void PickedPort()
        {
            // This runs on the worker thread, so the controls are read through Invoke.
            var port = (string)Invoke((Func<string>)(() => (string)m_Port.SelectedItem));
            var model = (string)Invoke((Func<string>)(() => (string)m_Model.SelectedItem));
            if (SerialPortModel.Open(port) != PortStatus.Opend)
            {
                Log("Port is not available");
                return;
            }
            try
            {
                // Only the XL-320 update skips a current device. Recovery rewrites even an equal
                // version.
                Bootload(model, m_Func == FuncSelect.Update_XL320);
                Step(1, 1);
            }
            finally
            {
                // The port is closed even when Bootload throws.
                SerialPortModel.Close();
            }
        }

        /// <summary>
        /// One device through its bootloader: calibration, or the newest image of model, written only
        /// when the device is older if onlyOlder.
        /// </summary>
        private void Bootload(string model, bool onlyOlder)
        {
            Log("Turn the device off and on.");
            var device = EnterBootloader();
            if (device == null)
            {
                Log("No device answered.");
                return;
            }

            if (m_Func == FuncSelect.Calibration)
            {
                Log("Calibration: " + (Calibrate() ?? "no answer"));
                return;
            }

            var image = ReadImage(model, out var info);
            // Only versions are compared here. The model numbers are not, and an image for another
            // model is left for the device to answer.
            if (onlyOlder && device[1] >= info[1])
            {
                Log($"Firmware v{device[1]} is current.");
                return;
            }

            Log($"Writing {model} v{info[1]} over v{device[1]}.");
            var answer = LoadImage(image);
            // Anything other than OK or NG, including null, counts as no answer.
            Log(answer == "OK" ? "Update complete." : answer == "NG" ? "The device refused the firmware." : "No answer from the device.");
        }
    }
}
