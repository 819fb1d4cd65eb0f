using System.Windows.Forms;
using zenveDor;
using zenveDor.Controls;

namespace HomeControlExample
{
  /// <summary>
  /// The library on a form: a HomeControl and an UpdateFirmwareButton for a machine whose homing is
  /// monitored, beside a second HomeControl that is given no machine and gets it from the first.
  /// </summary>
  class ExampleForm : Form
  {
    ExampleForm()
    {
      Machine machine = new Machine(new MachineDefinition());
      machine.IsHomeMonitored = true;
      Text = "zenveDor library example";
      FlowLayoutPanel panel = new FlowLayoutPanel();
      panel.Dock = DockStyle.Fill;
      Controls.Add(panel);
      HomeControl homeControl = new HomeControl();
      homeControl.Machine = machine;
      panel.Controls.Add(homeControl);
      panel.Controls.Add(new HomeControl());
      UpdateFirmwareButton updateButton = new UpdateFirmwareButton(machine);
      updateButton.Text = "Update Firmware";
      panel.Controls.Add(updateButton);
      machine.Enabled = true;
    }

    static void Main()
    {
      Application.Run(new ExampleForm());
    }
  }
}
