/*
 * A hidden control holding a 128x128 image list with one blank bitmap per model in
 * DynamixelDB.txt's supported list. Each image is keyed by the model's DynamixelName entry in
 * DynamixelFirmware.txt, or by the model name itself when that entry is absent.
 */
namespace NORSALIO.ControlLibrary
{
    using System.Drawing;
    using System.Windows.Forms;
    using NORSALIO.ControlModel;

    /// <summary>
    /// The models' pictures, keyed by the DynamixelName values of DynamixelFirmware.txt.
    /// </summary>
    public class DXL_ImageList : Control
    {
        public ImageList ImageList_DXL = new ImageList { ImageSize = new Size(128, 128) };

        public DXL_ImageList()
        {
            Visible = false;
            var ini = new cIni(EnvControlModel.GetEnviromentPath("DynamixelFirmware.txt"));
            foreach (var model in DBControlModel.GetSupportDynamixelList())
            {
                ImageList_DXL.Images.Add(ini.ReadValue(model, "DynamixelName", model), new Bitmap(128, 128));
            }
        }
    }
}
