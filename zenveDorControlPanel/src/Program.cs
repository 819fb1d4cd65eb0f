/*
 * Starts the control panel by running the message loop of its main form.
 */
using System.Windows.Forms;

namespace zenveDorControlPanel
{
  static class Program
  {
    static void Main()
    {
      Application.Run(new zenveDorControlPanelForm());
    }
  }
}
