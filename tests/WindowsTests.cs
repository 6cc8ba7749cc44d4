/*
 * Checks the main window's about box, firmware about box and help command. Modal windows go
 * through Ui.Modal, which records their texts and closes them. The help test instead puts a script
 * first on PATH under the viewer's name and reads back the arguments the script was started with.
 */
namespace NORSALIO.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using NORSALIO.ControlModel;
    using Xunit;

    public class WindowsTests
    {
        [Fact]
        public void AboutTheWizardShowsTheVersion()
        {
            using (var form = Ui.Start())
            {
                // The split button and the menu entry must each open an about box that shows the
                // version line.
                Assert.Contains("Version   1.0.0", Ui.Modal(Ui.Get<ToolStripSplitButton>(form, "TS_SplitButton_About").PerformButtonClick));
                Assert.Contains("Version   1.0.0", Ui.Modal(Ui.Get<ToolStripMenuItem>(form, "aboutDynamixelWizardToolStripMenuItem").PerformClick));
            }
        }

        [Fact]
        public void AboutFirmwareListsTheModelsWithNotesAndDate()
        {
            // This release-note file is moved away and later restored to reach the window's
            // fallback text.
            var notes = EnvControlModel.GetEnviromentPath("ReleaseNote_XL-320.txt");
            File.Delete(EnvControlModel.GetWizardEnvFile());
            using (var form = Ui.Start())
            {
                string[] models = null, shown = null;
                // The handler runs while the modal window is open: it records the list items,
                // selects index 1, and then reads the note box and the label that the selection
                // has filled. Wrapping this in one action lets both cases below run identical
                // steps.
                var openAndSelectXL320 = (Action)(() => Ui.Modal(Ui.Get<ToolStripMenuItem>(form, "aboutDyanmixelFirmwareToolStripMenuItem").PerformClick, about =>
                {
                    var list = Ui.Get<ListBox>(about, "ListBox_Dynamixel");
                    models = list.Items.Cast<string>().ToArray();
                    list.SelectedIndex = 1;
                    shown = new[] { Ui.Get<TextBox>(about, "TextBox_ReleaseNote").Text, Ui.Get<Label>(about, "label2").Text };
                }));

                openAndSelectXL320();
                Assert.Equal(new[] { "AX-12A", "XL-320" }, models);
                Assert.StartsWith("XL-320 firmware", shown[0]);
                Assert.Contains("Recently Updated Date:2026-11-20", shown[1]);

                // With the notes file gone, the window is expected to show its fallback message,
                // and it should take the new date from the settings file.
                File.Move(notes, notes + ".away");
                new cIni(EnvControlModel.GetWizardEnvFile()).WriteValue("WizardInformation", "RecentUpdateDate", "2026-12-01");
                try
                {
                    openAndSelectXL320();
                }
                finally
                {
                    // Restoring in finally keeps the file in place for later tests even if the
                    // window throws.
                    File.Move(notes + ".away", notes);
                }
                Assert.Equal("Service is not supported.", shown[0]);
                Assert.Contains("Recently Updated Date:2026-12-01", shown[1]);
            }
        }

        [Fact]
        public void HelpStartsTheViewerWithTheTopic()
        {
            var folder = Path.Combine(Path.GetTempPath(), "hhtest");
            var viewer = Path.Combine(folder, "hh.exe");
            Directory.CreateDirectory(folder);
            File.WriteAllText(viewer, $"#!/bin/sh\necho \"$@\" > {folder}/topic\n");
            // Deleting any earlier topic file ensures the wait below sees only this run's output.
            File.Delete(folder + "/topic");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));

            using (var form = Ui.Start())
            {
                Ui.Get<ToolStripMenuItem>(form, "helpToolStripMenuItem").PerformClick();
                Ui.Wait(() => File.Exists(folder + "/topic") && File.ReadAllText(folder + "/topic").Length > 0);
                // The trailing newline comes from echo in the script.
                Assert.EndsWith("NORSALIO_Help(eng).chm::/SOFTWARE/RoboPlus/Dynamixel_Wizard.htm\n", File.ReadAllText(folder + "/topic"));
            }
        }
    }
}
