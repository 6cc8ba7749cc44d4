/*
 * Holds found devices in three levels (baud, protocol group, device) and keeps a device count plus
 * a list of devices whose firmware is outdated. AddItem creates baud and group nodes on demand,
 * then checks the device's firmware over the serial port to pick its icon. RemoveItem prunes
 * groups and bauds that are left empty. SearchPage and DXLControlPage report changes by raising
 * UpdateTreeView instead of editing nodes themselves. FoundNumChanged and UpdateFound tell
 * listeners when the count changes or when an outdated device is seen.
 */
namespace NORSALIO.ControlLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using NORSALIO.ControlModel;
    using NORSALIO.DynamixelWizard.Properties;

    /// <summary>
    /// This is the kind of change carried by UpdateTreeView. SearchPage raises Normal for each
    /// device it finds; DXLControlPage raises Single after an ID write and Brodcast after a Baud
    /// Rate write.
    /// </summary>
    public enum UpdateState
    {
        Normal,
        Brodcast,
        Single,
        Remove
    }

    public delegate void UpdateTreeViewEventHandler(int baud, TreeNode item, UpdateState state);

    /// <summary>
    /// The devices found: baud nodes, under them protocol group nodes, under those device nodes whose
    /// Tag is {ID, model number, firmware version, protocol}.
    /// </summary>
    public class DXLTreeView : TreeView
    {
        /// <summary>
        /// AddItem raises this count, RemoveItem lowers it, and NodeClear sets it to zero. Each
        /// change fires FoundNumChanged.
        /// </summary>
        public int m_FoundNum;
        /// <summary>
        /// Holds device nodes found outdated by CheckUpdateVersion, without duplicates. RemoveItem
        /// and NodeClear take nodes out.
        /// </summary>
        public List<TreeNode> m_UpdateList = new List<TreeNode>();

        public event EventHandler FoundNumChanged;
        public event EventHandler UpdateFound;
        public event UpdateTreeViewEventHandler UpdateTreeView;

        public DXLTreeView()
        {
            Dock = DockStyle.Fill;
            HideSelection = false;
            ImageList = new ImageList();
            // Eight blank bitmaps reserve image indexes: 0 for a baud, 1 and 5 for the protocol 1
            // and 2 groups, and 2/3 and 6/7 for their devices.
            for (var i = 0; i < 8; i++)
            {
                ImageList.Images.Add(new Bitmap(16, 16));
            }
        }

        public static TreeNode MakeNode(int id, int model, int firmware, int protocol)
        {
            // The Name is the ID as text, so ID 5 gets Name "5" and text "[ID:005] " followed by
            // the model name.
            return new TreeNode($"[ID:{id:000}] {DBControlModel.GetModelName(model)}") { Name = id.ToString(), Tag = new[] { id, model, firmware, protocol } };
        }

        /// <summary>
        /// Reads a device's memory in its protocol; info is a device node's Tag.
        /// </summary>
        public static byte[] Read(int[] info, int address, int length)
        {
            return info[3] == 1 ? DynamixelModel.Read(info[0], address, length) : Dynamixel2Model.Read(info[0], address, length);
        }

        public void RaiseUpdateTreeView(int baud, TreeNode item, UpdateState state)
        {
            // This method only fires the event and changes no nodes itself.
            UpdateTreeView?.Invoke(baud, item, state);
        }

        public void AddItem(int baud, TreeNode item)
        {
            var protocol = ((int[])item.Tag)[3];
            // Nodes are found by Name, so each baud, and each protocol group under it, is created
            // only once.
            var baudNode = Nodes[baud.ToString()] ?? Nodes.Add(baud.ToString(), string.Format(Resources.TEXT_Baudrate, baud), 0, 0);
            var groupName = "Protocol" + protocol;
            var image = protocol == 1 ? 1 : 5;
            var groupNode = baudNode.Nodes[groupName] ?? baudNode.Nodes.Add(groupName, $"Protocol {protocol}.0", image, image);

            groupNode.Nodes.Add(item);
            // The icon is the group image plus 1, plus 1 more if an update exists. A protocol 2
            // device with newer firmware gets 5+1+1 = 7; an up-to-date protocol 1 device gets 2.
            // This line reads the device over the port.
            item.ImageIndex = item.SelectedImageIndex = image + 1 + (CheckUpdateVersion(baud, item) ? 1 : 0);
            groupNode.Expand();
            baudNode.Expand();

            m_FoundNum++;
            FoundNumChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveItem(TreeNode item)
        {
            var groupNode = item.Parent;
            if (groupNode == null)
            {
                return;
            }

            item.Remove();
            // A removed node is also taken out of the update list.
            m_UpdateList.Remove(item);
            // An emptied group is removed, and then its baud node if that is empty too.
            if (groupNode.Nodes.Count == 0)
            {
                var baudNode = groupNode.Parent;
                groupNode.Remove();
                if (baudNode.Nodes.Count == 0)
                {
                    baudNode.Remove();
                }
            }

            m_FoundNum--;
            FoundNumChanged?.Invoke(this, EventArgs.Empty);
        }

        public void NodeClear()
        {
            Nodes.Clear();
            m_UpdateList.Clear();
            m_FoundNum = 0;
            FoundNumChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SelectGroup(int baud, string name)
        {
            // If either node is missing the result is null, which clears the selection.
            SelectedNode = Nodes[baud.ToString()]?.Nodes[name];
        }

        /// <summary>
        /// Reads the device's firmware version at baud; true, with the node put in m_UpdateList, when
        /// DynamixelFirmware.txt has a newer one.
        /// </summary>
        public bool CheckUpdateVersion(int baud, TreeNode node)
        {
            var info = (int[])node.Tag;
            // The firmware byte at address 2 is reread at the node's baud. The Tag array is
            // changed in place, so the node keeps the fresh value.
            lock (SerialPortModel.m_Lock)
            {
                SerialPortModel.ChangeBaudNum(baud);
                var version = Read(info, 2, 1);
                if (version != null && version.Length == 1)
                {
                    info[2] = version[0];
                }
            }

            // A model missing from the file reads as 0, so any version of 0 or more is not
            // flagged.
            if (info[2] >= FirmwareVersion(info[1], "FirmwareVersion"))
            {
                return false;
            }

            if (!m_UpdateList.Contains(node))
            {
                m_UpdateList.Add(node);
            }
            // This fires on every outdated check, including repeats for a node already in the
            // list.
            UpdateFound?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// False for a device older than the oldest firmware version this program supports.
        /// </summary>
        public bool CheckSupportFirmware(TreeNode node)
        {
            // Null, or a node without an int[] Tag such as a baud or group node, counts as
            // supported.
            return !(node?.Tag is int[] info) || info[2] >= FirmwareVersion(info[1], "SupportVersion");
        }

        private static int FirmwareVersion(int model, string key)
        {
            var ini = new cIni(EnvControlModel.GetEnviromentPath("DynamixelFirmware.txt"));
            // The file is opened again on each call. A missing key gives "0", which is parsed as
            // 0.
            return int.Parse(ini.ReadValue(DBControlModel.GetModelName(model), key, "0"));
        }
    }
}
