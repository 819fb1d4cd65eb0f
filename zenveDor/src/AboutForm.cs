using System.Drawing;
using System.Windows.Forms;

namespace zenveDorControlPanel
{
  /// <summary>
  /// The About box that the machine's drop-down button opens: the controller's serial number and
  /// firmware version.
  /// </summary>
  public class AboutForm : Form
  {
    internal Label lblSerialNumber = new Label();
    internal Label lblFirmVersion = new Label();

    public AboutForm()
    {
      Text = "About zenveDor";
      ClientSize = new Size(260, 70);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      lblSerialNumber.SetBounds(12, 12, 236, 20);
      lblFirmVersion.SetBounds(12, 38, 236, 20);
      Controls.Add(lblSerialNumber);
      Controls.Add(lblFirmVersion);
    }
  }
}
