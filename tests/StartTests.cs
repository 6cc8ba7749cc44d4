/*
 * Starts the main window against a settings file holding an older version and a remembered port,
 * then checks that starting rewrites both values and leaves the window in its closed-port state.
 * Test parallelization is turned off for the whole assembly because tests share the settings file,
 * the models' static port events and the set of open forms.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NORSALIO.Tests
{
    using System.IO;
    using System.Windows.Forms;
    using NORSALIO.ControlLibrary;
    using NORSALIO.ControlModel;
    using NORSALIO.DynamixelWizard;
    using Xunit;

    public class StartTests
    {
        [Fact]
        public void StartShowsTheClosedPortStateAndRecordsTheVersion()
        {
            var ini = new cIni(EnvControlModel.GetWizardEnvFile());
            // The settings file is deleted so that only the two values written next exist when the
            // window starts.
            File.Delete(EnvControlModel.GetWizardEnvFile());
            ini.WriteValue("WizardInformation", "CurrentVersion", "0.9");
            ini.WriteValue("CustomInformation", "RecentPort", "/dev/ttyS1");

            using (var form = Ui.Start())
            {
                Assert.Equal("1.0.0", ini.ReadValue("WizardInformation", "CurrentVersion", ""));
                // Passing NONE as the default means this check also passes if starting removes the
                // key rather than resetting it.
                Assert.Equal("NONE", ini.ReadValue("CustomInformation", "RecentPort", "NONE"));
                Assert.True(Ui.Get<ToolStripComboBox>(form, "TS_ComboBox_Ports").Items.Count > 0);
                Assert.IsType<DefaultPage>(Ui.Get<SplitContainer>(form, "SC_Main").Panel2.Controls[0]);
                Assert.Equal("Ready", Ui.Get<ToolStripStatusLabel>(form, "TS_StatusLabel").Text);
                // With no port open, Close, Search and Update must be disabled, while Recovery and
                // the firmware button stay usable.
                Assert.False(Ui.Get<ToolStripButton>(form, "TS_Button_Close").Enabled);
                Assert.False(Ui.Get<ToolStripButton>(form, "TS_Button_Search").Enabled);
                Assert.False(Ui.Get<ToolStripButton>(form, "TS_Button_Update").Enabled);
                Assert.True(Ui.Get<ToolStripButton>(form, "TS_Button_Recovery").Enabled);
                Assert.True(Ui.Get<ToolStripDropDownButton>(form, "TS_SplitButton_XL320FW").Enabled);
                Assert.StartsWith("Update Failed!", Ui.Get<ToolStripButton>(form, "toolStripButton_CheckUpdate").Text);
            }
        }
    }
}
