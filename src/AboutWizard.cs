/*
 * Shows a fixed-size dialog with the application's product name, the version string passed to the
 * constructor, and an OK button. The OK button is also the form's accept button, so pressing Enter
 * triggers it.
 */
namespace NORSALIO.DynamixelWizard
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The program's name and the version text it is given.
    /// </summary>
    public class AboutWizard : Form
    {
        public AboutWizard(string version)
        {
            Text = Application.ProductName;
            ClientSize = new Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            // Because DialogResult is OK, clicking the button closes the form when it is shown
            // with ShowDialog; no Click handler is needed.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(110, 75) };
            Controls.Add(new Label { Text = Application.ProductName, Location = new Point(12, 12), AutoSize = true });
            Controls.Add(new Label { Name = "Label_Version", Text = version, Location = new Point(12, 40), AutoSize = true });
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
