/*
 * Shows the supported models in a list, with each model's picture and release note. Init fills the
 * list and selects the first entry, which fires SelectedIndexChanged to load that model's data
 * from DynamixelFirmware.txt. The label shows the wizard's update date, which falls back to the
 * firmware file's date and then to a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NORSALIO.ControlModel;
using NORSALIO.ControlLibrary;

namespace NORSALIO.DynamixelWizard
{
    public partial class AboutFirmware : Form
    {
        DXL_ImageList imgList;

        private delegate void InitCallback();

        public AboutFirmware()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            // Re-queues Init on the UI thread when called from another thread.
            if (this.InvokeRequired == true)
            {
                InitCallback d = new InitCallback(Init);
                this.BeginInvoke(d);
            }
            else
            {
                ListBox_Dynamixel.Items.AddRange(DBControlModel.GetSupportDynamixelList());
                // Setting the index fires SelectedIndexChanged, so the first model's image and
                // note load here. This throws if the supported list is empty.
                ListBox_Dynamixel.SelectedIndex = 0;

                cIni ini = new cIni(EnvControlModel.GetEnviromentPath("DynamixelFirmware.txt"));
                string firmWareDate = ini.ReadValue("Information", "RecentUpdateDate", "2009-12-10");

                ini = new cIni(EnvControlModel.GetWizardEnvFile());
                // The firmware date is the default, so a missing wizard entry shows the firmware
                // file's date.
                string wizardDate = ini.ReadValue("WizardInformation", "RecentUpdateDate", firmWareDate);

                label2.Text = string.Format(Properties.Resources.TEXT_NotCheckInternet, Environment.NewLine, wizardDate);
            }
        }

        private void Button_OK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the dialog when it is shown modally.
            this.DialogResult = DialogResult.OK;
        }

        private void ListBox_Dynamixel_SelectedIndexChanged(object sender, EventArgs e)
        {
            cIni ini = new cIni(EnvControlModel.GetEnviromentPath("DynamixelFirmware.txt"));

            try
            {
                // The image key is the DynamixelName entry under the section named after the
                // selected model. An unknown key or any failure shows the first image instead.
                PictureBox_Dynamixel.Image = imgList.ImageList_DXL.Images[ini.ReadValue(ListBox_Dynamixel.SelectedItem.ToString(), "DynamixelName", "0")] ?? imgList.ImageList_DXL.Images[0];
            }
            catch
            {
                PictureBox_Dynamixel.Image = imgList.ImageList_DXL.Images[0]; 
            }

            try
            {
                // The note file name comes from the model's section. A missing entry or file falls
                // to the catch.
                TextBox_ReleaseNote.Lines = File.ReadAllLines(EnvControlModel.GetEnviromentPath(ini.ReadValue(ListBox_Dynamixel.SelectedItem.ToString(), "ReleaseNoteFileName", "0")));
            }
            catch
            {
                TextBox_ReleaseNote.Text = "Service is not supported.";
            }


            // Puts the caret at the start with nothing selected.
            TextBox_ReleaseNote.Select(0, 0);

        }
    }
}
