/*
 * Shows a control table for whichever tree node was selected when Reinitialize last ran. For a
 * device node it lists every row and polls the values every 500 ms. For a protocol group node it
 * lists the writable rows other than ID, taking the model from the group's first device. The Write
 * button parses the text as an integer and writes it under the serial lock after switching to the
 * node's baud. A write to ID or Baud Rate reports the change through the tree's UpdateTreeView
 * event and rebuilds the page. ReadValues fetches addresses 0 up to the table's end in one read.
 */
namespace NORSALIO.ControlLibrary
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlModel;

    /// <summary>
    /// The control table of the selected device, read from it on m_UpdateTimer, or the writable rows
    /// of a selected group, written by broadcast.
    /// </summary>
    public class DXLControlPage : UserControl
    {
        /// <summary>
        /// Reinitialize stops this timer before clearing the table and restarts it only for a
        /// device node.
        /// </summary>
        public Timer m_UpdateTimer = new Timer { Interval = 500 };

        private readonly DXLTreeView m_Tree;
        private readonly ListView m_Table = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private readonly TextBox m_Value = new TextBox { Dock = DockStyle.Fill };
        private readonly Button m_Write = new Button { Dock = DockStyle.Right, Text = "Write" };
        /// <summary>
        /// This is the node the table was built from. WriteValue and ReadValues act on it rather
        /// than on the tree's current selection until Reinitialize runs again.
        /// </summary>
        private TreeNode m_Node;

        public DXLControlPage(ref DXLTreeView tree)
        {
            m_Tree = tree;
            Dock = DockStyle.Fill;
            m_Table.Columns.Add("Address", 60);
            m_Table.Columns.Add("Name", 160);
            m_Table.Columns.Add("Access", 60);
            m_Table.Columns.Add("Value", 80);
            var writePanel = new Panel { Dock = DockStyle.Bottom, Height = 24 };
            writePanel.Controls.Add(m_Value);
            writePanel.Controls.Add(m_Write);
            Controls.Add(m_Table);
            Controls.Add(writePanel);

            m_UpdateTimer.Tick += (sender, e) => ReadValues();
            // The item is null when no row is selected, and WriteValue then does nothing.
            m_Write.Click += (sender, e) => WriteValue(m_Table.SelectedItems.Count > 0 ? m_Table.SelectedItems[0] : null, m_Value.Text);
            Reinitialize();
        }

        /// <summary>
        /// The baud that a Baud Rate value gives: 2000000/(value+1) in protocol 1.0, an index into
        /// 9600, 57600, 115200, 1000000 in protocol 2.0; the nearest baud of the search list.
        /// </summary>
        public static int GetBaud(int value, int protocol)
        {
            // In protocol 1, value 34 gives 2000000/35 = 57142.9 and value 1 gives 1000000. In
            // protocol 2, values above 3 are clamped to index 3, which is 1000000.
            var baud = protocol == 1 ? 2000000.0 / (value + 1) : new[] { 9600, 57600, 115200, 1000000 }[Math.Min(value, 3)];
            // The result is snapped to the nearest entry of SearchPage.BaudList, so 57142.9
            // becomes 57600. On a tie the earlier entry wins, because OrderBy is stable.
            return SearchPage.BaudList.OrderBy(b => Math.Abs(b - baud)).First();
        }

        public void Reinitialize()
        {
            m_UpdateTimer.Stop();
            m_Table.Items.Clear();
            m_Node = m_Tree.SelectedNode;
            // Level 0 is a baud node; nothing is listed for it or when nothing is selected.
            if (m_Node == null || m_Node.Level == 0)
            {
                return;
            }

            // For a group node, the model of its first device decides the rows. A group holding
            // several models therefore shows only that first model's table.
            var device = m_Node.Level == 2 ? m_Node : m_Node.Nodes.Cast<TreeNode>().FirstOrDefault();
            if (device == null)
            {
                return;
            }

            // Index 1 of a device node's Tag is the model number.
            foreach (var row in DBControlModel.GetControlTable(DBControlModel.GetModelName(((int[])device.Tag)[1])))
            {
                // A group write goes out by broadcast, so only RW rows are offered. ID is left out
                // because a broadcast of it would set one ID on every device that takes it.
                if (m_Node.Level == 2 || (row[2] == "RW" && row[3] != "ID"))
                {
                    // The raw row is kept in Tag so that WriteValue and ReadValues can read its
                    // address, size and access.
                    m_Table.Items.Add(new ListViewItem(new[] { row[0], row[3], row[2], "" }) { Tag = row });
                }
            }

            if (m_Node.Level == 2)
            {
                // This reads once right away so the values appear without waiting a full timer
                // interval.
                ReadValues();
                m_UpdateTimer.Start();
            }
        }

        /// <summary>
        /// Writes value to a RW row: to the selected device, or by broadcast to the selected group.
        /// </summary>
        private void WriteValue(ListViewItem item, string text)
        {
            var row = (string[])item?.Tag;
            if (row == null || row[2] != "RW" || !int.TryParse(text, out var value))
            {
                return;
            }

            var isDevice = m_Node.Level == 2;
            // Group node Names are "Protocol" plus the protocol digit, as AddItem builds them, so
            // "Protocol2" gives 2.
            var protocol = isDevice ? ((int[])m_Node.Tag)[3] : int.Parse(m_Node.Name.Substring("Protocol".Length));
            var id = isDevice ? ((int[])m_Node.Tag)[0] : DynamixelModel.BroadcastID;
            // A baud node's Name is the baud as text. A device node sits two levels below it, a
            // group node one level below.
            var baud = int.Parse((isDevice ? m_Node.Parent.Parent : m_Node.Parent).Name);
            // On a little-endian machine, 300 with row size 2 gives 0x2C, 0x01. Bytes past the
            // row's size are dropped, so larger values keep only their low bytes.
            var data = BitConverter.GetBytes(value).Take(int.Parse(row[1])).ToArray();
            bool written;
            // The baud switch and the write happen under one lock, so a search or a poll cannot
            // change the baud between them.
            lock (SerialPortModel.m_Lock)
            {
                SerialPortModel.ChangeBaudNum(baud);
                written = protocol == 1 ? DynamixelModel.Write(id, int.Parse(row[0]), data) : Dynamixel2Model.Write(id, int.Parse(row[0]), data);
            }
            if (!written)
            {
                return;
            }

            // After an ID write, a new node with the new ID and the old model and firmware is
            // raised with state Single. The page is then rebuilt from the current selection.
            if (row[3] == "ID")
            {
                var info = (int[])m_Node.Tag;
                m_Tree.RaiseUpdateTreeView(baud, DXLTreeView.MakeNode(value, info[1], info[2], protocol), UpdateState.Single);
                Reinitialize();
            }
            else if (row[3] == "Baud Rate")
            {
                // After a Baud Rate write, the node is raised with state Brodcast and the baud the
                // written value maps to.
                m_Tree.RaiseUpdateTreeView(GetBaud(value, protocol), m_Node, UpdateState.Brodcast);
                Reinitialize();
            }
            else
            {
                // Any other write just refreshes the shown values.
                ReadValues();
            }
        }

        private void ReadValues()
        {
            // Nothing is polled for a group node or for an empty table.
            if (m_Node?.Level != 2 || m_Table.Items.Count == 0)
            {
                return;
            }

            var info = (int[])m_Node.Tag;
            var rows = m_Table.Items.Cast<ListViewItem>().Select(i => (string[])i.Tag).ToList();
            // The highest row end sets the read length; for example, a last row at 46 with size 2
            // gives 48 bytes from address 0.
            var length = rows.Max(r => int.Parse(r[0]) + int.Parse(r[1]));
            byte[] memory;
            lock (SerialPortModel.m_Lock)
            {
                SerialPortModel.ChangeBaudNum(int.Parse(m_Node.Parent.Parent.Name));
                memory = DXLTreeView.Read(info, 0, length);
            }
            // A failed or short read leaves the previous values on screen.
            if (memory == null || memory.Length < length)
            {
                return;
            }

            for (var i = 0; i < rows.Count; i++)
            {
                var address = int.Parse(rows[i][0]);
                // Rows of size "2" are read little-endian, so 0x2C, 0x01 gives 300. A row of any
                // other size is read as one byte.
                var value = rows[i][1] == "2" ? memory[address] + (memory[address + 1] << 8) : memory[address];
                m_Table.Items[i].SubItems[3].Text = value.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is created in the field initializer and is not in Controls, so it is
                // disposed here.
                m_UpdateTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
