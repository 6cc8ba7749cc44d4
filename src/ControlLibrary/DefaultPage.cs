namespace NORSALIO.ControlLibrary
{
    using System.Windows.Forms;

    /// <summary>
    /// The page that fills the right panel while no port is open or nothing is selected.
    /// </summary>
    public class DefaultPage : UserControl
    {
        public DefaultPage()
        {
            Dock = DockStyle.Fill;
        }
    }
}
