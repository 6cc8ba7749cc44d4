namespace NORSALIO.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using NORSALIO.DynamixelWizard;
    using Xunit;

    public class ControlPageTests
    {
        /// <summary>
        /// Writes value into the row named row and returns the value the table shows afterwards.
        /// </summary>
        private static string Write(MainForm form, string row, string value)
        {
            return Write(Ui.Get<DXLControlPage>(form, "m_DXLControlPage"), row, value);
        }

        private static string Write(DXLControlPage page, string row, string value)
        {
            var table = Ui.Get<ListView>(page, "m_Table");
            var item = table.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == row);
            item.Selected = true;
            Ui.Get<TextBox>(page, "m_Value").Text = value;
            Ui.Get<Button>(page, "m_Write").PerformClick();
            return Values(page)[row];
        }

        private static Dictionary<string, string> Values(MainForm form)
        {
            return Values((Control)Ui.Get<SplitContainer>(form, "SC_Main").Panel2.Controls[0]);
        }

        private static Dictionary<string, string> Values(Control page)
        {
            var table = Ui.Get<ListView>(page, "m_Table");
            // Rows are keyed by their name column; a duplicate name would make ToDictionary throw.
            return table.Items.Cast<ListViewItem>().ToDictionary(i => i.SubItems[1].Text, i => i.SubItems[3].Text);
        }

        [Fact]
        public void ADeviceIsReadWrittenAndMoved()
        {
            // Each device is given as model:ID:baud:firmware version.
            using (var bus = new Bus("/dev/ttyUSB77", "AX-12A:1:9600:24", "XL-320:5:9600:32", "AX-12A:2:19200:18"))
            using (var form = Ui.Start())
            {
                var tree = Ui.Open(form, bus, 3, 30);

                tree.SelectedNode = tree.Nodes["9600"].Nodes["Protocol1"].Nodes["1"];
                var page = Ui.Get<DXLControlPage>(form, "m_DXLControlPage");
                Assert.Same(page, Ui.Get<SplitContainer>(form, "SC_Main").Panel2.Controls[0]);
                Assert.True(page.m_UpdateTimer.Enabled);
                Assert.Equal(11, Values(form).Count);
                Assert.Equal(new[] { "12", "24", "1" }, new[] { "Model Number", "Firmware Version", "ID" }.Select(r => Values(form)[r]));
                Assert.Equal("1", Write(form, "LED", "1"));
                Assert.Equal("512", Write(form, "Goal Position", "512"));

                // Changing the ID renames and rekeys the node, and no node for ID 1 is left.
                Assert.Equal("4", Write(form, "ID", "4"));
                Assert.Equal("[ID:004] AX-12A", tree.SelectedNode.Text);
                Assert.Equal(new[] { "4" }, tree.Nodes["9600"].Nodes["Protocol1"].Nodes.Cast<TreeNode>().Select(n => n.Name));

                // Baud value 1 is 1000000: the node moves to that baud group and the open port
                // follows it.
                Assert.Equal("1", Write(form, "Baud Rate", "1"));
                Assert.Same(tree.Nodes["1000000"].Nodes["Protocol1"].Nodes["4"], tree.SelectedNode);
                Assert.Equal(1000000, SerialPortModel.m_Port.BaudRate);
                // The value is read back at the new baud, so the device is still reachable.
                Assert.Equal("512", Values(form)["Goal Position"]);

                // A group page has no ID row, and a baud write moves the whole group. The emptied
                // 9600 node is removed.
                tree.SelectGroup(9600, "Protocol2");
                Assert.DoesNotContain("ID", Values(form).Keys);
                Write(form, "Baud Rate", "3");
                Assert.Same(tree.Nodes["1000000"].Nodes["Protocol2"], tree.SelectedNode);
                Assert.Null(tree.Nodes["9600"]);

                // Selecting a baud node shows an empty table.
                tree.SelectedNode = tree.Nodes["1000000"];
                Assert.Empty(Values(form));

                // Device 2 runs v18, so selecting it opens the Update dialog. Other dialogs are
                // only confirmed with OK, while Update is first waited on until its work has
                // ended.
                var texts = Ui.Modal(() => tree.SelectedNode = tree.Nodes["19200"].Nodes["Protocol1"].Nodes["2"], dialog =>
                {
                    if (dialog.Text == "Update")
                    {
                        Ui.Wait(() => Ui.Get<Button>(dialog, "m_OK").Enabled, 20);
                    }
                    Ui.All(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                });
                Assert.Contains("Update", texts);
                // After the update, image 2 marks a current AX-12A and the version reads 24.
                Assert.Equal(2, tree.SelectedNode.ImageIndex);
                Assert.Equal("24", Values(form)["Firmware Version"]);
            }
        }

        [Fact]
        public void BaudValuesGiveTheNearestSearchedBaud()
        {
            // For protocol 1, values give the nearest searched baud; for protocol 2, 0 to 3 index
            // the four bauds.
            Assert.Equal(new[] { 1000000, 500000, 115200, 57600, 9600 }, new[] { 1, 3, 16, 34, 207 }.Select(v => DXLControlPage.GetBaud(v, 1)));
            Assert.Equal(new[] { 9600, 57600, 115200, 1000000 }, new[] { 0, 1, 2, 3 }.Select(v => DXLControlPage.GetBaud(v, 2)));
        }

        [Fact]
        public void AWriteWithNoAnswerLeavesTheTree()
        {
            // No device is on this bus, so no write is answered.
            using (var bus = new Bus("/dev/ttyUSB78"))
            {
                SerialPortModel.Open(bus.Port);
                var tree = new DXLTreeView();
                var node = DXLTreeView.MakeNode(9, 12, 24, 1);
                tree.AddItem(9600, node);
                tree.SelectedNode = node;
                var raised = new List<UpdateState>();
                tree.UpdateTreeView += (baud, item, state) => raised.Add(state);
                var page = new DXLControlPage(ref tree);

                // Unanswered writes show an empty value, raise no tree event and leave the node in
                // place.
                Assert.Equal("", Write(page, "ID", "10"));
                Assert.Equal("", Write(page, "Baud Rate", "1"));
                Assert.Empty(raised);
                Assert.Same(node, tree.Nodes["9600"].Nodes["Protocol1"].Nodes["9"]);
                SerialPortModel.Close();
            }
        }
    }
}
