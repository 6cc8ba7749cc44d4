namespace NORSALIO.Tests
{
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using Xunit;

    public class PortTests
    {
        [Fact]
        public void OpenSearchesAndCloseReturnsToTheClosedState()
        {
            using (var bus = new Bus("/dev/ttyUSB71", "AX-12A:1:9600:24"))
            using (var form = Ui.Start())
            {
                var ports = Ui.Get<ToolStripComboBox>(form, "TS_ComboBox_Ports");
                var tree = Ui.Get<DXLTreeView>(form, "m_DXLTreeView");
                var panel = Ui.Get<SplitContainer>(form, "SC_Main").Panel2;
                ports.SelectedItem = bus.Port;
                Ui.Get<ToolStripButton>(form, "TS_Button_Open").PerformClick();

                Assert.True(SerialPortModel.m_Port.IsOpen);
                Assert.False(ports.Enabled);
                Assert.False(Ui.Get<ToolStripButton>(form, "TS_Button_Open").Enabled);
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Close").Enabled);
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Search").Enabled);
                // Opening the port stores it as RecentPort, and a new form preselects it.
                Assert.Equal(bus.Port, new cIni(EnvControlModel.GetWizardEnvFile()).ReadValue("CustomInformation", "RecentPort", ""));
                Assert.IsType<SearchPage>(panel.Controls[0]);
                // Opening shows the search page and starts a search, which finds the single
                // device.
                Ui.Wait(() => tree.m_FoundNum == 1);

                // Closing shows no dialog. It returns to the default page with an empty tree and
                // "Ready".
                Assert.Empty(Ui.Modal(() => Ui.Get<ToolStripButton>(form, "TS_Button_Close").PerformClick()));
                Assert.Null(SerialPortModel.m_Port);
                Assert.IsType<DefaultPage>(panel.Controls[0]);
                Assert.Empty(tree.Nodes);
                Assert.Equal("Ready", Ui.Get<ToolStripStatusLabel>(form, "TS_StatusLabel").Text);
                Assert.True(ports.Enabled);
                // The bootloader tools, which open their own port, are enabled again after Close.
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Recovery").Enabled);
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Calibration").Enabled);
                Assert.True(Ui.Get<ToolStripDropDownButton>(form, "TS_SplitButton_XL320FW").Enabled);
                using (var again = Ui.Start())
                {
                    Assert.Equal(bus.Port, Ui.Get<ToolStripComboBox>(again, "TS_ComboBox_Ports").SelectedItem);
                }
            }
        }

        [Fact]
        public void NoPortAndAPortThatCannotBeOpenedGiveTheirMessages()
        {
            using (var form = Ui.Start())
            {
                var ports = Ui.Get<ToolStripComboBox>(form, "TS_ComboBox_Ports");
                var open = Ui.Get<ToolStripButton>(form, "TS_Button_Open");
                // This entry stands for an empty port list, so opening it only shows its message.
                ports.Items.Add(" No Port Available");
                ports.SelectedIndex = ports.Items.Count - 1;
                Assert.Contains("No Port Available", Ui.Modal(open.PerformClick));

                // A name with no bus behind it fails to open, and Open stays enabled.
                ports.Items.Add("/dev/ttyUSB79");
                ports.SelectedIndex = ports.Items.Count - 1;
                Assert.Contains("Port is not available", Ui.Modal(open.PerformClick));
                Assert.True(open.Enabled);
            }
        }

        [Fact]
        public void LosingThePortShowsTheErrorAndClosesIt()
        {
            // The bus is not in a using block, so it can be disposed while the port is open.
            var bus = new Bus("/dev/ttyUSB72", "AX-12A:1:9600:24");
            using (var form = Ui.Start())
            {
                var ports = Ui.Get<ToolStripComboBox>(form, "TS_ComboBox_Ports");
                ports.SelectedItem = bus.Port;
                Ui.Get<ToolStripButton>(form, "TS_Button_Open").PerformClick();
                var texts = Ui.Modal(() =>
                {
                    bus.Dispose();
                    Ui.Wait(() => SerialPortModel.m_Port == null && ports.Enabled);
                });

                Assert.Contains("Device Error", texts);
                // The lost port is removed from the list.
                Assert.DoesNotContain(bus.Port, ports.Items.Cast<string>());
                Assert.IsType<DefaultPage>(Ui.Get<SplitContainer>(form, "SC_Main").Panel2.Controls[0]);
            }
        }
    }
}
