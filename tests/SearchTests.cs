namespace NORSALIO.Tests
{
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using Xunit;

    public class SearchTests
    {
        [Fact]
        public void SearchFindsEveryDeviceOnceAndClosingStopsIt()
        {
            using (var bus = new Bus("/dev/ttyUSB74", "AX-12A:1:57600:18", "AX-12A:2:1000000:24", "XL-320:3:1000000:30"))
            using (var form = Ui.Start())
            {
                var tree = Ui.Open(form, bus, 3, 60);

                // Baud nodes exist only for bauds with devices, in search order.
                Assert.Equal(new[] { "Baud-rate (57600)", "Baud-rate (1000000)" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                var devices = tree.Nodes.Cast<TreeNode>().SelectMany(b => b.Nodes.Cast<TreeNode>()).SelectMany(g => g.Nodes.Cast<TreeNode>()).ToList();
                Assert.Equal(new[] { "[ID:001] AX-12A", "[ID:002] AX-12A", "[ID:003] XL-320" }, devices.Select(d => d.Text));
                // Image 3 marks an older AX-12A, 2 a current one, 7 an older XL-320 and 6 a
                // current one.
                Assert.Equal(new[] { 3, 2, 7 }, devices.Select(d => d.ImageIndex));
                Assert.Equal("Found: 3", Ui.Get<ToolStripStatusLabel>(form, "TS_StatusLabel").Text);
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Update").Enabled);

                // A new search clears the tree first.
                Ui.Get<ToolStripButton>(form, "TS_Button_Search").PerformClick();
                Ui.Wait(() => tree.m_FoundNum == 0);
                Assert.Empty(Ui.Modal(() =>
                {
                    Ui.Get<ToolStripButton>(form, "TS_Button_Close").PerformClick();
                    // Time is let pass after Close; no dialog may appear, and the tree must stay
                    // empty.
                    Ui.Wait(() => false, 1, false);
                }));
                Assert.Empty(tree.Nodes);
            }
        }

        [Fact]
        public void AddAndRemoveKeepTheCountGroupsAndUpdateList()
        {
            // The port is closed so the tree is built with no port open.
            SerialPortModel.Close();
            var tree = new DXLTreeView();
            var old = DXLTreeView.MakeNode(1, 12, 23, 1);
            var current = DXLTreeView.MakeNode(2, 12, 24, 1);
            var xl = DXLTreeView.MakeNode(3, 350, 32, 2);
            tree.AddItem(57600, old);
            tree.AddItem(57600, current);
            tree.AddItem(1000000, xl);

            Assert.Equal(3, tree.m_FoundNum);
            // Only the version below the newest AX-12A is listed; the XL-320 at v32 is current.
            Assert.Equal(new[] { old }, tree.m_UpdateList);
            Assert.Equal(new[] { 3, 2, 6 }, new[] { old, current, xl }.Select(n => n.ImageIndex));
            Assert.Same(tree.Nodes["57600"].Nodes["Protocol1"], current.Parent);

            tree.RemoveItem(old);
            Assert.Empty(tree.m_UpdateList);
            Assert.Single(tree.Nodes["57600"].Nodes["Protocol1"].Nodes);
            tree.RemoveItem(xl);
            // Removing the last device of a baud drops its baud node, and the count follows.
            Assert.Null(tree.Nodes["1000000"]);
            Assert.Equal(1, tree.m_FoundNum);

            tree.SelectGroup(57600, "Protocol1");
            Assert.Same(current.Parent, tree.SelectedNode);
        }

        [Fact]
        public void FirmwareIsCheckedAgainstTheNewestAndOldestSupportedVersions()
        {
            SerialPortModel.Close();
            var tree = new DXLTreeView();
            var unsupported = DXLTreeView.MakeNode(1, 12, 18, 1);
            var behind = DXLTreeView.MakeNode(2, 12, 23, 1);
            var current = DXLTreeView.MakeNode(3, 12, 24, 1);

            // Any version below the newest is added to the update list; v18 is also below the
            // oldest supported version.
            Assert.True(tree.CheckUpdateVersion(57600, unsupported));
            Assert.True(tree.CheckUpdateVersion(57600, behind));
            Assert.False(tree.CheckUpdateVersion(57600, current));
            Assert.Equal(new[] { unsupported, behind }, tree.m_UpdateList);

            Assert.False(tree.CheckSupportFirmware(unsupported));
            Assert.True(tree.CheckSupportFirmware(behind));
            // A node that is not a device passes the check.
            Assert.True(tree.CheckSupportFirmware(new TreeNode("Baud-rate (57600)")));
        }
    }
}
