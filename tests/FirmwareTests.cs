namespace NORSALIO.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using NORSALIO.FirmwareManager;
    using Xunit;

    public class FirmwareTests
    {
        /// <summary>
        /// Clicks a firmware button; in the dialog picks port and model, starts, and returns the log.
        /// </summary>
        private static string Run(Action click, string port = null, string model = null)
        {
            // The log is read before OK is clicked, because OK closes the dialog.
            var log = "";
            Ui.Modal(click, dialog =>
            {
                if (port != null)
                {
                    Ui.Get<ComboBox>(dialog, "m_Port").SelectedItem = port;
                    // The model box is hidden for Calibration but is still set.
                    Ui.Get<ComboBox>(dialog, "m_Model").SelectedItem = model ?? "XL-320";
                    Ui.Get<Button>(dialog, "m_Start").PerformClick();
                }
                // Waits until the work has ended, at which point OK is enabled.
                Ui.Wait(() => Ui.Get<Button>(dialog, "m_OK").Enabled, 20);
                log = Ui.Get<TextBox>(dialog, "m_Log").Text;
                Ui.Get<Button>(dialog, "m_OK").PerformClick();
            });
            return log;
        }

        [Fact]
        public void UpdateWritesTheNewestFirmwareToEveryListedDevice()
        {
            // v22 and v30 are below the newest AX-12A v24 and XL-320 v32, so two devices are
            // listed for update.
            using (var bus = new Bus("/dev/ttyUSB81", "AX-12A:1:9600:22", "XL-320:3:9600:30", "AX-12A:2:9600:24"))
            using (var form = Ui.Start())
            {
                var update = Ui.Get<ToolStripButton>(form, "TS_Button_Update");
                var tree = Ui.Open(form, bus, 3, 30);
                Assert.Equal(2, tree.m_UpdateList.Count);

                var log = Run(update.PerformClick);
                Assert.Contains("ID 1 AX-12A: v22", log);
                Assert.Contains("Writing XL-320 v32 over v30.", log);
                Assert.Equal(2, log.Split('\n').Count(l => l.StartsWith("Update complete.")));
                // The nodes are ordered Protocol1 then Protocol2, and every device now shows its
                // current-version image.
                Assert.Equal(new[] { 2, 2, 6 }, tree.Nodes["9600"].Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(n => n.ImageIndex));
                // With the update list emptied, Update is disabled.
                Assert.False(update.Enabled);
                Ui.Get<ToolStripButton>(form, "TS_Button_Close").PerformClick();
            }
        }

        [Fact]
        public void RecoveryCalibrationAndTheXL320MenuWorkThroughTheBootloader()
        {
            using (var bus = new Bus("/dev/ttyUSB82", "XL-320:3:1000000:30"))
            using (var form = Ui.Start())
            {
                var recovery = Ui.Get<ToolStripButton>(form, "TS_Button_Recovery");
                // An AX-12A image written to an XL-320 is refused.
                Assert.Contains("The device refused the firmware.", Run(recovery.PerformClick, bus.Port, "AX-12A"));
                Assert.Contains("Update complete.", Run(Ui.Get<ToolStripMenuItem>(form, "TSMenu_XL320FWUpdate").PerformClick, bus.Port));
                // The same update run again finds v32 current, while recovery then rewrites v32
                // over v32.
                Assert.Contains("Firmware v32 is current.", Run(Ui.Get<ToolStripMenuItem>(form, "TSMenu_XL320FWUpdate").PerformClick, bus.Port));
                Assert.Contains("Writing XL-320 v32 over v32.", Run(Ui.Get<ToolStripMenuItem>(form, "TSMenu_XL320FWRecovery").PerformClick, bus.Port));
                Assert.Contains("Calibration: OK", Run(Ui.Get<ToolStripButton>(form, "TS_Button_Calibration").PerformClick, bus.Port));
                // Every picked-port run closes the port again.
                Assert.Null(SerialPortModel.m_Port);
            }

            using (var bus = new Bus("/dev/ttyUSB83"))
            using (var form = Ui.Start())
            {
                // With no device on the bus, the bootloader gives up after its roughly 10 s of
                // tries.
                Assert.Contains("No device answered.", Run(Ui.Get<ToolStripButton>(form, "TS_Button_Recovery").PerformClick, bus.Port, "XL-320"));
            }
        }

        [Fact]
        public void ImagesSumsAndTheDevicesAnswers()
        {
            var image = FirmwareManagerMain.ReadImage("AX-12A", out var info);
            Assert.Equal(new[] { 12, 24 }, info);
            // 0xFF + 0x01 + 0x01 = 0x101, and the low byte is 0x01.
            Assert.Equal(0x01, FirmwareManagerMain.CheckSum(new byte[] { 0xFF, 0x01, 0x01 }));

            using (var bus = new Bus("/dev/ttyUSB84", "AX-12A:1:1000000:20"))
            {
                SerialPortModel.Open(bus.Port);
                SerialPortModel.ChangeBaudNum(1000000);
                // Outside the bootloader the device does not answer a load, so the result is null.
                Assert.Null(FirmwareManagerMain.LoadImage(image));
                // EnterBootloader switches to BootBaud by itself.
                Assert.Equal(new[] { 12, 20 }, FirmwareManagerMain.EnterBootloader());
                Assert.Equal("NG", FirmwareManagerMain.LoadImage(FirmwareManagerMain.ReadImage("XL-320", out info)));
                // A refused image leaves the version at 20.
                Assert.Equal(new[] { 12, 20 }, FirmwareManagerMain.EnterBootloader());
                Assert.Equal("OK", FirmwareManagerMain.LoadImage(image));
                Assert.Equal(new[] { 12, 24 }, FirmwareManagerMain.EnterBootloader());
                SerialPortModel.Close();
            }
        }
    }
}
