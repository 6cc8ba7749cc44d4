/*
 * Runs the main window. It builds a device tree in the left panel and shows one page at a time in
 * the right panel: a default page, a search page or a control page. Opening the chosen serial port
 * saves it as the recent port and starts a search. Closing the port resets the buttons, restores
 * the default page and clears the tree. Closing also runs when either model reports its port
 * closed, and before the recovery, calibration and XL320 firmware dialogs. Tree events drive the
 * status text, the Update button and the regrouping of nodes by baud rate.
 */
namespace NORSALIO.DynamixelWizard
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Ports;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using NORSALIO.FirmwareManager;

    public partial class MainForm : Form
    {
        #region variables
        /// <summary>
        /// A single tree for the form's lifetime, handed by ref to SearchPage and DXLControlPage so
        /// they fill and read this same instance.
        /// </summary>
        private DXLTreeView m_DXLTreeView;
        /// <summary>
        /// Stays set after the right panel moves to another page, so callers compare it with
        /// Panel2.Controls[0] to tell whether it is the page on screen.
        /// </summary>
        private DXLControlPage m_DXLControlPage;

        /// <summary>
        /// Delegate types matching the two port-closed handlers, so each handler can pass itself to
        /// BeginInvoke; two are needed because the event-args types differ.
        /// </summary>
        private delegate void DynamixelModel_COMPortClosedCallback(object sender, DynamixelModel.COMPortClosedEventArgs e);
        private delegate void Dynamixel2Model_COMPortClosedCallback(object sender, Dynamixel2Model.COMPortClosedEventArgs e);
        #endregion //variables

        public MainForm()
        {
            // Runs before InitializeComponent, so the environment is loaded before any control of
            // this form exists.
            EnvControlModel.LoadRoboPlusEnvironment();

            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            InitializeComponent();

            // While the updater is closing the app to install, construction stops here: no
            // handlers are attached and m_DXLTreeView stays null.
            if (autoUpdater.ClosingForInstall)
            {
                return;
            }

            TSMenu_XL320FWUpdate.Click += TSMenu_XL320FWUpdate_Click;
            TSMenu_XL320FWRecovery.Click += TSMenu_XL320FWRecovery_Click;

            m_DXLTreeView = new DXLTreeView();
            m_DXLTreeView.FoundNumChanged += DXLTreeView_FoundNumChanged;
            m_DXLTreeView.UpdateFound += DXLTreeView_UpdateFound;
            m_DXLTreeView.AfterSelect += DXLTreeView_AfterSelect;
            m_DXLTreeView.UpdateTreeView += DXLTreeView_UpdateTreeView;
            // These are static events on the model classes, so the handlers are attached to the
            // classes rather than to an instance.
            DynamixelModel.COMPortClosed += DynamixelModel_COMPortClosed;
            Dynamixel2Model.COMPortClosed += Dynamixel2Model_COMPortClosed;

            // From here on the right panel always has a page, which every later swap reads as
            // Controls[0] and disposes.
            SC_Main.Panel1.Controls.Add(m_DXLTreeView);
            SC_Main.Panel2.Controls.Add(new DefaultPage());

            // Starting state with no open port: only actions that do not need the port are
            // enabled, and Close, Search and Update wait for Open.
            TS_Button_Close.Enabled = false;
            TS_Button_Search.Enabled = false;
            TS_Button_Update.Enabled = false;
            TS_Button_Recovery.Enabled = true;
            TS_Button_Calibration.Enabled = true;
            TS_SplitButton_XL320FW.Enabled = true;

            // Texts are set before the check below, so the updater's menu and messages already use
            // the resource strings.
            SetAutoUpdaterText();

            // A check is forced only when the last one is over a day old and the updater is idle.
            // For example, 30 hours since the last check gives 1.25 days, so it checks; 20 hours
            // gives about 0.83, so the control is hidden.
            if ((DateTime.Now - autoUpdater.LastCheckDate).TotalDays > 1 && autoUpdater.UpdateStepOn == wyDay.Controls.UpdateStepOn.Nothing)
            {
                autoUpdater.ForceCheckForUpdate();
            }
            else
            {
                autoUpdater.Hide();
            }
        }

        /// <summary>
        /// Closes an open port first, since an enabled Close button means one is open, then shows
        /// the firmware manager modally in XL320 recovery mode with no tree.
        /// </summary>
        private void TSMenu_XL320FWRecovery_Click(object sender, EventArgs e)
        {
            if (TS_Button_Close.Enabled)
            {
                // Passing null is fine because TS_Button_Close_Click reads neither argument.
                TS_Button_Close_Click(null, null);
            }

            FirmwareManagerMain manager = new FirmwareManagerMain(FuncSelect.Recovery_XL320, null);
            manager.ShowInTaskbar = false;
            manager.ShowDialog();
        }

        /// <summary>
        /// Same flow as the XL320 recovery item, but the firmware manager starts in XL320 update
        /// mode.
        /// </summary>
        private void TSMenu_XL320FWUpdate_Click(object sender, EventArgs e)
        {
            if (TS_Button_Close.Enabled)
            {
                TS_Button_Close_Click(null, null);
            }

            FirmwareManagerMain manager = new FirmwareManagerMain(FuncSelect.Update_XL320, null);
            manager.ShowInTaskbar = false;
            manager.ShowDialog();
        }

        /// <summary>
        /// Copies the updater's menu, button and message texts from the resource file, so they
        /// follow the resources picked for the current UI culture.
        /// </summary>
        private void SetAutoUpdaterText()
        {
            autoUpdater.Translation.CheckForUpdatesMenu = Properties.Resources.AU_CheckForUpdatesMenu;
            autoUpdater.Translation.DownloadUpdateMenu = Properties.Resources.AU_DownUpdateMenu;
            autoUpdater.Translation.InstallUpdateMenu = Properties.Resources.AU_InstallUpdateMenu;

            autoUpdater.Translation.CancelUpdatingMenu = Properties.Resources.AU_CancelUpdatingMenu;
            autoUpdater.Translation.CancelCheckingMenu = Properties.Resources.AU_CancelCheckingMenu;

            autoUpdater.Translation.HideMenu = Properties.Resources.AU_HideMenu;
            autoUpdater.Translation.ViewChangesMenu = Properties.Resources.AU_ViewChangesMenu;
            autoUpdater.Translation.PrematureExitTitle = Properties.Resources.AU_PrematureExitTitle;
            autoUpdater.Translation.PrematureExitMessage = Properties.Resources.AU_PrematureExitMessage;
            autoUpdater.Translation.StopChecking = Properties.Resources.AU_StopChecking;
            autoUpdater.Translation.StopDownloading = Properties.Resources.AU_StopDownloading;
            autoUpdater.Translation.StopExtracting = Properties.Resources.AU_StopExtracting;
            autoUpdater.Translation.TryAgainLater = Properties.Resources.AU_TryAgainLater;
            autoUpdater.Translation.TryAgainNow = Properties.Resources.AU_TryAgainNow;
            autoUpdater.Translation.ViewError = Properties.Resources.AU_ViewError;
            autoUpdater.Translation.CloseButton = Properties.Resources.AU_CloseButton;
            autoUpdater.Translation.ErrorTitle = Properties.Resources.AU_ErrorTitle;

            autoUpdater.Translation.UpdateNowButton = Properties.Resources.AU_UpdateNowButton;
            autoUpdater.Translation.ChangesInVersion = Properties.Resources.AU_ChangesInVersion;
            autoUpdater.Translation.FailedToCheck = Properties.Resources.AU_FailedToCheck;
            autoUpdater.Translation.FailedToDownload = Properties.Resources.AU_FailedToDownload;
            autoUpdater.Translation.FailedToExtract = Properties.Resources.AU_FailedToExtract;
            autoUpdater.Translation.Checking = Properties.Resources.AU_Checking;
            autoUpdater.Translation.Downloading = Properties.Resources.AU_Downloading;
            autoUpdater.Translation.Extracting = Properties.Resources.AU_Extracting;
            autoUpdater.Translation.UpdateAvailable = Properties.Resources.AU_UpdateAvailable;
            autoUpdater.Translation.InstallOnNextStart = Properties.Resources.AU_InstallOnNextStart;
            autoUpdater.Translation.AlreadyUpToDate = Properties.Resources.AU_AlreadyUpToDate;
            autoUpdater.Translation.SuccessfullyUpdated = Properties.Resources.AU_SuccessfullyUpdated;
            autoUpdater.Translation.UpdateFailed = Properties.Resources.AU_UpdateFailed;
        }

        /// <summary>
        /// COM Port Closed
        /// </summary>
        /// <param name="sender">DynamixelModel</param>
        /// <param name="e">e.ErrMessage</param>
        public void DynamixelModel_COMPortClosed(object sender, DynamixelModel.COMPortClosedEventArgs e)
        {
            // The event may come from a non-UI thread. BeginInvoke then queues this same method on
            // the UI thread and returns at once without waiting for it.
            if (InvokeRequired)
            {
                DynamixelModel_COMPortClosedCallback d = DynamixelModel_COMPortClosed;
                BeginInvoke(d, sender, e);
                return;
            }

            // After the error box, the Close handler resets the buttons, page, port and tree, and
            // the port list is rebuilt to match the ports present now.
            MessageBox.Show(this, e.ErrMessage, Properties.Resources.MSG_ErrorTitle);
            TS_Button_Close_Click(this, e);
            RefreshPortList();
        }

        /// <summary>
        /// COM Port Closed
        /// </summary>
        /// <param name="sender">Dynamixel2Model</param>
        /// <param name="e">e.ErrMessage</param>
        public void Dynamixel2Model_COMPortClosed(object sender, Dynamixel2Model.COMPortClosedEventArgs e)
        {
            // Same marshalling as the other port-closed handler, for the second model's event-args
            // type.
            if (InvokeRequired)
            {
                Dynamixel2Model_COMPortClosedCallback d = Dynamixel2Model_COMPortClosed;
                BeginInvoke(d, sender, e);
                return;
            }

            MessageBox.Show(this, e.ErrMessage, Properties.Resources.MSG_ErrorTitle);
            TS_Button_Close_Click(this, e);
            RefreshPortList();
        }

        /// <summary>
        /// Serial Port List
        /// </summary>
        private void RefreshPortList()
        {
            // Rebuilds the combo box from the port names the OS reports now, so any earlier
            // selection is lost.
            var portNames = System.IO.Ports.SerialPort.GetPortNames();
            TS_ComboBox_Ports.Items.Clear();

            if (portNames.Length > 0)
            {
                for (var i = 0; i < portNames.Length; i++)
                {
                    var lastNum = portNames[i];

                    int result;
                    // Drops trailing characters one at a time until the name ends in a digit. For
                    // example, "COM12a" fails on "a", becomes "COM12", and stops because "2"
                    // parses.
                    while (!int.TryParse(lastNum.Substring(lastNum.Length - 1), out result))
                    {
                        lastNum = lastNum.Substring(0, lastNum.Length - 1);
                    }
                    portNames[i] = lastNum;

                    TS_ComboBox_Ports.Items.Add(portNames[i]);
                }
            }
            else
            {
                // The placeholder starts with a space, so TS_Button_Open_Click's split yields an
                // empty first token and shows the no-port message instead of opening.
                TS_ComboBox_Ports.Items.Add(" " + Properties.Resources.TEXT_NoPort);
                TS_ComboBox_Ports.SelectedIndex = 0;
            }

            // Items.Clear leaves the selection at -1, so the first entry is selected;
            // MainForm_Load may then move it to the recent port.
            if (TS_ComboBox_Ports.SelectedIndex < 0)
            {
                TS_ComboBox_Ports.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilding on each drop-down picks up ports that appeared since the last refresh.
        /// </summary>
        private void TS_ComboBox_Ports_DropDown(object sender, EventArgs e)
        {
            RefreshPortList();
        }

        /// <summary>
        /// COM Port Open
        /// </summary>
        private void TS_Button_Open_Click(object sender, EventArgs e)
        {
            // The port name is the text before the first space. "COM3" gives "COM3"; the no-port
            // placeholder gives "".
            var portString = (string)TS_ComboBox_Ports.SelectedItem;

            var portStr = portString.Split(' ');

            if (portStr[0].Length > 0)
            {
                // Only the three listed statuses get handling; any other value leaves the UI
                // unchanged.
                var status = SerialPortModel.Open(portStr[0]);

                switch (status)
                {
                    case PortStatus.Opend:
                        TS_ComboBox_Ports.Enabled = false;
                        TS_Button_Open.Enabled = false;
                        TS_Button_Close.Enabled = true;
                        TS_Button_Search.Enabled = true;
                        // Update stays off until the tree raises UpdateFound during the search.
                        TS_Button_Update.Enabled = false;

                        // Saved under CustomInformation/RecentPort, which MainForm_Load reads to
                        // preselect the port on the next start.
                        var ini = new cIni(EnvControlModel.GetWizardEnvFile());
                        ini.WriteValue("CustomInformation", "RecentPort", portStr[0]);
                        
                        // The search starts at once, replacing the right panel with SearchPage.
                        TS_Button_Search_Click(sender, e);

                        break;

                    case PortStatus.IsUsing:
                        MessageBox.Show(this, Properties.Resources.MSG_PortUsing, Properties.Resources.MSG_ErrorTitle);
                        break;

                    case PortStatus.Unknown:
                        MessageBox.Show(this, Properties.Resources.MSG_PortNotAvailable, Properties.Resources.MSG_ErrorTitle);
                        break;
                }
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.MSG_NoPort, Properties.Resources.MSG_ErrorTitle);
            }
        }

        /// <summary>
        /// COM Port Close
        /// </summary>        
        private void TS_Button_Close_Click(object sender, EventArgs e)
        {
            // Returns the form to its no-port state. It also runs from MainForm_Load, the
            // port-closed handlers and before each firmware dialog, and it reads neither argument.
            TS_ComboBox_Ports.Enabled = true;
            TS_Button_Open.Enabled = true;
            TS_Button_Close.Enabled = false;
            TS_Button_Search.Enabled = false;
            TS_Button_Update.Enabled = false;
            TS_Button_Recovery.Enabled = true;
            TS_Button_Calibration.Enabled = true;
            TS_SplitButton_XL320FW.Enabled = true;

            SC_Main.Panel2.SuspendLayout();

            // The old page is disposed before Clear, because Clear only detaches controls; Suspend
            // and ResumeLayout batch the swap into one layout pass.
            SC_Main.Panel2.Controls[0].Dispose();
            SC_Main.Panel2.Controls.Clear();
            SC_Main.Panel2.Controls.Add(new DefaultPage());

            SC_Main.Panel2.ResumeLayout();

            SerialPortModel.Close();

            m_DXLTreeView.NodeClear();

            TS_StatusLabel.Text = Properties.Resources.MSG_Ready;
        }

        /// <summary>
        /// Dynamixel Search
        /// </summary>        
        private void TS_Button_Search_Click(object sender, EventArgs e)
        {
            // The selection is cleared before SearchPage takes over. The field is passed by ref,
            // so SearchPage fills this tree and could even reassign the field.
            m_DXLTreeView.SelectedNode = null;

            SC_Main.Panel2.SuspendLayout();

            SC_Main.Panel2.Controls[0].Dispose();
            SC_Main.Panel2.Controls.Clear();
            SC_Main.Panel2.Controls.Add(new SearchPage(ref m_DXLTreeView));

            SC_Main.Panel2.ResumeLayout();
        }

        /// <summary>
        /// Firmware Update
        /// </summary>
        private void TS_Button_Update_Click(object sender, EventArgs e)
        {
            // Stops the control page's timer, if it is running, before the modal firmware dialog
            // opens.
            if (m_DXLControlPage != null && m_DXLControlPage.m_UpdateTimer.Enabled)
            {
                m_DXLControlPage.m_UpdateTimer.Stop();
            }

            FirmwareManagerMain manager = new FirmwareManagerMain(FuncSelect.Update, m_DXLTreeView);
            manager.ShowInTaskbar = false;
            
            // On OK, the update list is emptied and every third-level node is rechecked. What
            // CheckUpdateVersion leaves in the list decides whether Update stays enabled.
            if (manager.ShowDialog() == DialogResult.OK)
            {
                m_DXLTreeView.m_UpdateList.Clear();

                for (int i = 0; i < m_DXLTreeView.GetNodeCount(false); i++)
                {
                    for (int j = 0; j < m_DXLTreeView.Nodes[i].GetNodeCount(false); j++)
                    {
                        for (int k = 0; k < m_DXLTreeView.Nodes[i].Nodes[j].GetNodeCount(false); k++)
                        {
                            // The top-level node's Name is converted to an int; Convert.ToInt32
                            // throws FormatException if the name is not numeric.
                            if (m_DXLTreeView.CheckUpdateVersion(Convert.ToInt32(m_DXLTreeView.Nodes[i].Name),
                                                                          m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k]))
                            {
                                // Icons are swapped in pairs, 2 with 3 and 6 with 7. A node at 2
                                // that passes the check becomes 3; a node at 7 that fails becomes
                                // 6; other indices are left alone.
                                if (m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex == 2)
                                {                                   

                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex = 3;
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].SelectedImageIndex = 3;
                                }
                                else if (m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex == 6)
                                {
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex = 7;
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].SelectedImageIndex = 7;
                                }
                            }
                            else
                            {
                                if (m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex == 3)
                                {

                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex = 2;
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].SelectedImageIndex = 2;
                                }
                                else if (m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex == 7)
                                {
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].ImageIndex = 6;
                                    m_DXLTreeView.Nodes[i].Nodes[j].Nodes[k].SelectedImageIndex = 6;
                                }
                            }
                        }
                    }
                }

                if (m_DXLTreeView.m_UpdateList.Count == 0)
                {
                    TS_Button_Update.Enabled = false;
                }
            }

            // This is a reference comparison, so the page is reinitialized only if it is the one
            // now shown.
            if (SC_Main.Panel2.Controls[0] == m_DXLControlPage)
            {
                m_DXLControlPage.Reinitialize();
            }
        }

        /// <summary>
        /// Firmware Recovery
        /// </summary>
        private void TS_Button_Recovery_Click(object sender, EventArgs e)
        {
            // Same pattern as the XL320 items: close any open port, then run the firmware manager
            // modally in recovery mode.
            if (TS_Button_Close.Enabled)
            {
                TS_Button_Close_Click(null, null);
            }

            FirmwareManagerMain manager = new FirmwareManagerMain(FuncSelect.Recovery, null);
            manager.ShowInTaskbar = false;
            manager.ShowDialog();
        }

        /// <summary>
        /// Dynamixel Firmware Info
        /// </summary>        
        private void aboutDyanmixelFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutFirmware aboutForm = new AboutFirmware();
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// About DynamixelWizard 
        /// </summary>        
        private void aboutDynamixelWizardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Three spaces separate the resource label from the product version in the About text.
            var version = $"   {Application.ProductVersion}";

            AboutWizard about = new AboutWizard(Properties.Resources.TEXT_Version + version);
            about.ShowDialog();
        }

        /// <summary>
        /// NORSALIO Help
        /// </summary>        
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var path = Application.StartupPath;
            // Help is looked up one folder above the startup folder. For example, a startup path
            // of C:\App\Bin gives
            // C:\App\Help\NORSALIO_Help(eng).chm::/SOFTWARE/RoboPlus/Dynamixel_Wizard.htm.
            path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
            path = Path.Combine(path, @"Help\NORSALIO_Help");

            // The culture's three-letter code picks the Korean or Japanese help file, and any
            // other culture falls back to English.
            if (Application.CurrentCulture.ThreeLetterISOLanguageName.Equals("kor"))
            {
                path += "(kor).chm::/SOFTWARE/RoboPlus/Dynamixel_Wizard.htm";
            }
            else if (Application.CurrentCulture.ThreeLetterISOLanguageName.Equals("jpn"))
            {
                path += "(jpn).chm::/SOFTWARE/RoboPlus/Dynamixel_Wizard.htm";
            }
            else
            {
                path += "(eng).chm::/SOFTWARE/RoboPlus/Dynamixel_Wizard.htm";
            }

            try
            {
                // hh.exe opens the topic after "::" inside the .chm file. Any exception from
                // starting it is caught and ignored, so no message appears.
                System.Diagnostics.Process.Start("hh.exe", path);
            }
            catch (Exception){}
        }

        /// <summary>
        /// Change Dynamixel Num
        /// </summary>
        /// <param name="sender">DXLTreeView</param>
        /// <param name="e">EventArgs</param>
        private void DXLTreeView_FoundNumChanged(object sender, EventArgs e)
        {
            // The found count is shown only while a port is open; otherwise the label keeps its
            // current text.
            if (SerialPortModel.m_Port != null && SerialPortModel.m_Port.IsOpen)
            {
                TS_StatusLabel.Text = string.Format(Properties.Resources.MSG_FoundDynamixelNum, m_DXLTreeView.m_FoundNum);
            }

            // This handler only turns Update off, and only UpdateFound turns it back on.
            if (m_DXLTreeView.m_UpdateList.Count == 0)
            {
                TS_Button_Update.Enabled = false;
            }
        } 
        
        /// <summary>
        /// Moves tree nodes under the given baud rate according to the state. Normal adds a node.
        /// Broadcast changes the port baud and moves a device or a whole group. Single replaces the
        /// selected node. Remove moves a device or group without detaching the selection handler.
        /// </summary>
        private void DXLTreeView_UpdateTreeView(int baud, TreeNode item, UpdateState state)
        {
            if (state == UpdateState.Normal)
            {
                m_DXLTreeView.AddItem(baud, item);
            }
            else if (state == UpdateState.Brodcast)
            {
                // Detaching stops the selection changes below from running
                // DXLTreeView_AfterSelect, which would show the firmware prompt or swap pages. It
                // is reattached at the end of this branch.
                this.m_DXLTreeView.AfterSelect -= this.DXLTreeView_AfterSelect;

                SerialPortModel.ChangeBaudNum(baud);

                // A node with no children is moved as one device and selected; otherwise its
                // children are moved one by one.
                if (item.Nodes.Count == 0)
                {
                    m_DXLTreeView.RemoveItem(item);
                    m_DXLTreeView.AddItem(baud, item);

                    m_DXLTreeView.SelectedNode = item;
                }
                else
                {                    
                    var count = item.Nodes.Count;

                    // The count is read first and Nodes[0] is read each pass, which relies on each
                    // RemoveItem and AddItem pair taking that child out of item. A group of three
                    // moves Nodes[0] three times.
                    for (var i = 0; i < count; i++)
                    {
                        var dxlNode = item.Nodes[0];

                        m_DXLTreeView.RemoveItem(dxlNode);
                        m_DXLTreeView.AddItem(baud, dxlNode);
                    }
                    
                    // Selects the group by its name under the new baud rate, since the old group
                    // node no longer holds the moved devices.
                    m_DXLTreeView.SelectGroup(baud, item.Name);
                }

                this.m_DXLTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DXLTreeView_AfterSelect);
            }
            else if (state == UpdateState.Single)
            {    
                this.m_DXLTreeView.AfterSelect -= this.DXLTreeView_AfterSelect;

                // The currently selected node is removed, not item, and item takes its place under
                // the given baud rate.
                m_DXLTreeView.RemoveItem(m_DXLTreeView.SelectedNode);
                m_DXLTreeView.AddItem(baud, item);
                m_DXLTreeView.SelectedNode = item;

                this.m_DXLTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DXLTreeView_AfterSelect);
            }
            else if (state == UpdateState.Remove)
            {
                // The selection handler stays attached in this branch, so selecting item here runs
                // DXLTreeView_AfterSelect and can show prompts or swap pages.
                if (item.Nodes.Count == 0)
                {
                    m_DXLTreeView.RemoveItem(item);
                    m_DXLTreeView.AddItem(baud, item);

                    m_DXLTreeView.SelectedNode = item;

                    return;
                }
               

                var count = item.Nodes.Count;

                TreeNode dxlNode = null;

                for (var i = 0; i < count; i++)
                {
                    dxlNode = item.Nodes[0];

                    m_DXLTreeView.RemoveItem(dxlNode);
                    m_DXLTreeView.AddItem(baud, dxlNode);
                }

                // Uses the parent of the last moved node, which is the group it landed in under
                // the new baud rate.
                m_DXLTreeView.SelectGroup(baud, dxlNode.Parent.Name);
            }
        }

        private void DXLTreeView_UpdateFound(object sender, EventArgs e)
        {
            // Open, Close, an empty list in FoundNumChanged and the Update handler turn this
            // button off again.
            TS_Button_Update.Enabled = true;
        }

        private void DXLTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            // Checks SelectedNode rather than e.Node; on OK the update dialog runs before the page
            // is shown or reinitialized below.
            if (!m_DXLTreeView.CheckSupportFirmware(m_DXLTreeView.SelectedNode))
            {
                var msg = string.Format(Properties.Resources.TEXT_Firmware_Limit, Environment.NewLine);

                if (MessageBox.Show(msg, Properties.Resources.TEXT_Confirm, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    TS_Button_Update_Click(this, new EventArgs());
                }
                else
                {
                    MessageBox.Show(Properties.Resources.TEXT_OldFirmwareWarn, Properties.Resources.TEXT_Confirm, MessageBoxButtons.OK);
                }
            }

            // Reuses the control page when it is already shown; otherwise a new page gets the tree
            // by ref and replaces the current page.
            if (SC_Main.Panel2.Controls[0] == m_DXLControlPage)
            {
                m_DXLControlPage.Reinitialize();
            }
            else
            {
                m_DXLControlPage = new DXLControlPage(ref m_DXLTreeView);

                SC_Main.Panel2.SuspendLayout();

                SC_Main.Panel2.Controls[0].Dispose();
                SC_Main.Panel2.Controls.Clear();
                SC_Main.Panel2.Controls.Add(m_DXLControlPage);

                SC_Main.Panel2.ResumeLayout();
            }
        }
        
        /// <summary>
        /// Dynamixel Wizard Load
        /// </summary>        
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The port list is built first so the recent-port lookup below has items to match
            // against.
            RefreshPortList();

            var ini = new cIni(EnvControlModel.GetWizardEnvFile());

            // Any difference from the running version, including the empty default when no value
            // is stored, deletes the whole environment file and then records the current version.
            var oldVersion = ini.ReadValue("WizardInformation", "CurrentVersion", "");
            if (oldVersion.Equals(Application.ProductVersion) != true)
            {
                File.Delete(EnvControlModel.GetWizardEnvFile());
                ini.WriteValue("WizardInformation", "CurrentVersion", Application.ProductVersion);
            }

            // The remembered port is selected only if it is in the list just built; otherwise
            // RefreshPortList's first entry stays selected.
            var recentPort = ini.ReadValue("CustomInformation", "RecentPort", "NONE");
            if (TS_ComboBox_Ports.Items.Contains(recentPort))
            {
                TS_ComboBox_Ports.SelectedIndex = TS_ComboBox_Ports.Items.IndexOf(recentPort);
            }
                                    
            // Sets the starting state through the Close handler: it disposes the page added in the
            // constructor, closes the port, clears the tree and shows the Ready status.
            TS_Button_Close_Click(null, null);
        }

        /// <summary>
        /// Same About dialog as the menu item, shown when the main part of the split button is
        /// clicked.
        /// </summary>
        private void TS_SplitButton_About_ButtonClick(object sender, EventArgs e)
        {
            var version = $"   {Application.ProductVersion}";

            AboutWizard about = new AboutWizard(Properties.Resources.TEXT_Version + version);
            about.ShowDialog();
        }

        /// <summary>
        /// Self Calibration
        /// </summary>
        private void TS_Button_SelfCal_Click(object sender, EventArgs e)
        {
            // Same pattern as recovery: close any open port, then run the firmware manager modally
            // in calibration mode.
            if (TS_Button_Close.Enabled)
            {
                TS_Button_Close_Click(null, null);
            }

            FirmwareManagerMain manager = new FirmwareManagerMain(FuncSelect.Calibration, null);
            manager.ShowInTaskbar = false;
            manager.ShowDialog();
        }
    }
}
