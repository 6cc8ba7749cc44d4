namespace NORSALIO.DynamixelWizard
{
    using System.Windows.Forms;

    public partial class MainForm : Form
    {
        #region Dispose 
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        // 디자이너 지원에 필요한 메서드입니다. 
        // 코드 편집기를 사용하여 이 메서드의 내용을 수정하지 마세요.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.SC_Main = new System.Windows.Forms.SplitContainer();
            this.TS_Main = new System.Windows.Forms.ToolStrip();
            this.TS_ComboBox_Ports = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_Button_Open = new System.Windows.Forms.ToolStripButton();
            this.TS_Button_Close = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_Button_Search = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_Button_Update = new System.Windows.Forms.ToolStripButton();
            this.TS_Button_Recovery = new System.Windows.Forms.ToolStripButton();
            this.TS_Button_Calibration = new System.Windows.Forms.ToolStripButton();
            this.TS_SplitButton_XL320FW = new System.Windows.Forms.ToolStripDropDownButton();
            this.TSMenu_XL320FWUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMenu_XL320FWRecovery = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_SplitButton_About = new System.Windows.Forms.ToolStripSplitButton();
            this.aboutDynamixelWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutDyanmixelFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton_CheckUpdate = new System.Windows.Forms.ToolStripButton();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.TS_StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.autoUpdater = new wyDay.Controls.AutomaticUpdater();
            this.SC_Main.SuspendLayout();
            this.TS_Main.SuspendLayout();
            this.StatusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.autoUpdater)).BeginInit();
            this.SuspendLayout();
            // 
            // SC_Main
            // 
            resources.ApplyResources(this.SC_Main, "SC_Main");
            this.SC_Main.Name = "SC_Main";
            // 
            // TS_Main
            // 
            this.TS_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TS_ComboBox_Ports,
            this.toolStripSeparator1,
            this.TS_Button_Open,
            this.TS_Button_Close,
            this.toolStripSeparator2,
            this.TS_Button_Search,
            this.toolStripSeparator3,
            this.TS_Button_Update,
            this.TS_Button_Recovery,
            this.TS_Button_Calibration,
            this.TS_SplitButton_XL320FW,
            this.toolStripSeparator4,
            this.TS_SplitButton_About,
            this.toolStripButton_CheckUpdate});
            resources.ApplyResources(this.TS_Main, "TS_Main");
            this.TS_Main.Name = "TS_Main";
            // 
            // TS_ComboBox_Ports
            // 
            this.TS_ComboBox_Ports.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TS_ComboBox_Ports.Name = "TS_ComboBox_Ports";
            resources.ApplyResources(this.TS_ComboBox_Ports, "TS_ComboBox_Ports");
            this.TS_ComboBox_Ports.DropDown += new System.EventHandler(this.TS_ComboBox_Ports_DropDown);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // TS_Button_Open
            // 
            this.TS_Button_Open.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TS_Button_Open, "TS_Button_Open");
            this.TS_Button_Open.Name = "TS_Button_Open";
            this.TS_Button_Open.Click += new System.EventHandler(this.TS_Button_Open_Click);
            // 
            // TS_Button_Close
            // 
            this.TS_Button_Close.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TS_Button_Close, "TS_Button_Close");
            this.TS_Button_Close.Name = "TS_Button_Close";
            this.TS_Button_Close.Click += new System.EventHandler(this.TS_Button_Close_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // TS_Button_Search
            // 
            this.TS_Button_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TS_Button_Search, "TS_Button_Search");
            this.TS_Button_Search.Name = "TS_Button_Search";
            this.TS_Button_Search.Click += new System.EventHandler(this.TS_Button_Search_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // TS_Button_Update
            // 
            this.TS_Button_Update.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TS_Button_Update, "TS_Button_Update");
            this.TS_Button_Update.Name = "TS_Button_Update";
            this.TS_Button_Update.Click += new System.EventHandler(this.TS_Button_Update_Click);
            // 
            // TS_Button_Recovery
            // 
            this.TS_Button_Recovery.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TS_Button_Recovery, "TS_Button_Recovery");
            this.TS_Button_Recovery.Name = "TS_Button_Recovery";
            this.TS_Button_Recovery.Click += new System.EventHandler(this.TS_Button_Recovery_Click);
            // 
            // TS_Button_Calibration
            // 
            this.TS_Button_Calibration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TS_Button_Calibration.Image = global::NORSALIO.DynamixelWizard.Properties.Resources.icon_calibration;
            resources.ApplyResources(this.TS_Button_Calibration, "TS_Button_Calibration");
            this.TS_Button_Calibration.Name = "TS_Button_Calibration";
            this.TS_Button_Calibration.Click += new System.EventHandler(this.TS_Button_SelfCal_Click);
            // 
            // TS_SplitButton_XL320FW
            // 
            this.TS_SplitButton_XL320FW.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TS_SplitButton_XL320FW.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMenu_XL320FWUpdate,
            this.TSMenu_XL320FWRecovery});
            resources.ApplyResources(this.TS_SplitButton_XL320FW, "TS_SplitButton_XL320FW");
            this.TS_SplitButton_XL320FW.Name = "TS_SplitButton_XL320FW";
            // 
            // TSMenu_XL320FWUpdate
            // 
            this.TSMenu_XL320FWUpdate.Name = "TSMenu_XL320FWUpdate";
            resources.ApplyResources(this.TSMenu_XL320FWUpdate, "TSMenu_XL320FWUpdate");
            // 
            // TSMenu_XL320FWRecovery
            // 
            this.TSMenu_XL320FWRecovery.Name = "TSMenu_XL320FWRecovery";
            resources.ApplyResources(this.TSMenu_XL320FWRecovery, "TSMenu_XL320FWRecovery");
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // TS_SplitButton_About
            // 
            this.TS_SplitButton_About.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.TS_SplitButton_About.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutDynamixelWizardToolStripMenuItem,
            this.aboutDyanmixelFirmwareToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.TS_SplitButton_About, "TS_SplitButton_About");
            this.TS_SplitButton_About.Name = "TS_SplitButton_About";
            this.TS_SplitButton_About.ButtonClick += new System.EventHandler(this.TS_SplitButton_About_ButtonClick);
            // 
            // aboutDynamixelWizardToolStripMenuItem
            // 
            this.aboutDynamixelWizardToolStripMenuItem.Name = "aboutDynamixelWizardToolStripMenuItem";
            resources.ApplyResources(this.aboutDynamixelWizardToolStripMenuItem, "aboutDynamixelWizardToolStripMenuItem");
            this.aboutDynamixelWizardToolStripMenuItem.Click += new System.EventHandler(this.aboutDynamixelWizardToolStripMenuItem_Click);
            // 
            // aboutDyanmixelFirmwareToolStripMenuItem
            // 
            this.aboutDyanmixelFirmwareToolStripMenuItem.Name = "aboutDyanmixelFirmwareToolStripMenuItem";
            resources.ApplyResources(this.aboutDyanmixelFirmwareToolStripMenuItem, "aboutDyanmixelFirmwareToolStripMenuItem");
            this.aboutDyanmixelFirmwareToolStripMenuItem.Click += new System.EventHandler(this.aboutDyanmixelFirmwareToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // toolStripButton_CheckUpdate
            // 
            this.toolStripButton_CheckUpdate.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_CheckUpdate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButton_CheckUpdate, "toolStripButton_CheckUpdate");
            this.toolStripButton_CheckUpdate.Name = "toolStripButton_CheckUpdate";
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TS_StatusLabel});
            resources.ApplyResources(this.StatusStrip, "StatusStrip");
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.SizingGrip = false;
            // 
            // TS_StatusLabel
            // 
            this.TS_StatusLabel.Name = "TS_StatusLabel";
            resources.ApplyResources(this.TS_StatusLabel, "TS_StatusLabel");
            // 
            // autoUpdater
            // 
            resources.ApplyResources(this.autoUpdater, "autoUpdater");
            this.autoUpdater.ContainerForm = this;
            this.autoUpdater.GUID = "239e8571-3c19-4396-b163-af5438294954";
            this.autoUpdater.Name = "autoUpdater";
            this.autoUpdater.ToolStripItem = this.toolStripButton_CheckUpdate;
            this.autoUpdater.wyUpdateCommandline = null;
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.autoUpdater);
            this.Controls.Add(this.SC_Main);
            this.Controls.Add(this.StatusStrip);
            this.Controls.Add(this.TS_Main);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SC_Main.ResumeLayout(false);
            this.TS_Main.ResumeLayout(false);
            this.TS_Main.PerformLayout();
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.autoUpdater)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        private System.ComponentModel.IContainer components = null;
        private ToolStrip TS_Main;
        private ToolStripComboBox TS_ComboBox_Ports;
        private StatusStrip StatusStrip;
        private ToolStripStatusLabel TS_StatusLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton TS_Button_Open;
        private ToolStripButton TS_Button_Close;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton TS_Button_Search;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton TS_Button_Recovery;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSplitButton TS_SplitButton_About;
        private ToolStripMenuItem aboutDyanmixelFirmwareToolStripMenuItem;
        private ToolStripMenuItem aboutDynamixelWizardToolStripMenuItem;
        private SplitContainer SC_Main;
        private ToolStripButton TS_Button_Update;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripButton TS_Button_Calibration;
        private ToolStripButton toolStripButton_CheckUpdate;
        private wyDay.Controls.AutomaticUpdater autoUpdater;
        private ToolStripDropDownButton TS_SplitButton_XL320FW;
        private ToolStripMenuItem TSMenu_XL320FWUpdate;
        private ToolStripMenuItem TSMenu_XL320FWRecovery;
    }
}
