namespace NORSALIO.DynamixelWizard
{
    using NORSALIO.ControlLibrary;

    partial class AboutFirmware
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutFirmware));
            this.PictureBox_Dynamixel = new System.Windows.Forms.PictureBox();
            this.ListBox_Dynamixel = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Button_OK = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.TextBox_ReleaseNote = new System.Windows.Forms.TextBox();
            this.imgList = new DXL_ImageList();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox_Dynamixel)).BeginInit();
            this.SuspendLayout();
            // 
            // PictureBox_Dynamixel
            // 
            this.PictureBox_Dynamixel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.PictureBox_Dynamixel, "PictureBox_Dynamixel");
            this.PictureBox_Dynamixel.Name = "PictureBox_Dynamixel";
            this.PictureBox_Dynamixel.TabStop = false;
            // 
            // ListBox_Dynamixel
            // 
            this.ListBox_Dynamixel.FormattingEnabled = true;
            resources.ApplyResources(this.ListBox_Dynamixel, "ListBox_Dynamixel");
            this.ListBox_Dynamixel.Name = "ListBox_Dynamixel";
            this.ListBox_Dynamixel.SelectedIndexChanged += new System.EventHandler(this.ListBox_Dynamixel_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Button_OK
            // 
            resources.ApplyResources(this.Button_OK, "Button_OK");
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.UseVisualStyleBackColor = true;
            this.Button_OK.Click += new System.EventHandler(this.Button_OK_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // TextBox_ReleaseNote
            // 
            this.TextBox_ReleaseNote.AcceptsReturn = true;
            this.TextBox_ReleaseNote.BackColor = System.Drawing.SystemColors.Window;
            this.TextBox_ReleaseNote.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.TextBox_ReleaseNote, "TextBox_ReleaseNote");
            this.TextBox_ReleaseNote.Name = "TextBox_ReleaseNote";
            this.TextBox_ReleaseNote.ReadOnly = true;
            // 
            // imgList
            // 
            resources.ApplyResources(this.imgList, "imgList");
            this.imgList.Name = "imgList";
            // 
            // AboutFirmware
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.imgList);
            this.Controls.Add(this.TextBox_ReleaseNote);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.Button_OK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ListBox_Dynamixel);
            this.Controls.Add(this.PictureBox_Dynamixel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutFirmware";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox_Dynamixel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox PictureBox_Dynamixel;
        private System.Windows.Forms.ListBox ListBox_Dynamixel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Button_OK;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TextBox_ReleaseNote;
    }
}
