/*
 * These tests build the library's WinForms controls on a connected machine and drive them as a
 * user would, by clicks, menu items and mouse handlers. They then wait until the controller's
 * reported steps or the controls' own text and enabled state follow. Controls react to status
 * refreshes from the machine, so most checks poll through waitUntil instead of asserting at once.
 * clickMenuItem is also shared with SaveableItemsTests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using zenveDor;
using zenveDor.Controls;

public class ControlTests : Connected
{
  /// <summary>
  /// OnMouseDown and OnMouseUp are non-public on Control, so they are called by reflection with a
  /// left click at (5, 5) in place of a real pointer.
  /// </summary>
  static void mouse(Control control, string handler)
  {
    typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
      .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
  }

  [Fact]
  public void AJogButtonMovesItsAxisWhileItIsHeld()
  {
    // Axis 2 with the third argument true is the Z axis in its minus direction, as the label
    // shows, so the steps must fall below the start.
    var button = new JogButton(machine, 2, true);
    Assert.Equal("Z -", button.Text);
    int start = steps(2);
    mouse(button, "OnMouseDown");
    waitUntil(() => steps(2) < start - 100);
    mouse(button, "OnMouseUp");
    waitForStandstill();
    int stopped = steps(2);
    System.Threading.Thread.Sleep(300);
    machine.refreshStatusAndRaiseEvent();
    // An unchanged position 300 ms after standstill shows that releasing the button stopped the
    // jog, not just slowed it.
    Assert.Equal(stopped, steps(2));
  }

  [Fact]
  public void AnOutputButtonTogglesItsOutput()
  {
    var button = new OutputOnOffButton(machine, 0);
    machine.outIo(1, 0);
    waitUntil(() => button.Text == "Spindle Off");
    button.PerformClick();
    waitUntil(() => button.Text == "Spindle On");
    Assert.Equal(1, machine.zenveDor.firmwareStatus.outio & 1);
    button.PerformClick();
    waitUntil(() => button.Text == "Spindle Off");
  }

  [Fact]
  public void TheCoordinateMenusZeroMachineAndPartCoordinates()
  {
    machine.Commands.Jog.Start(new[] { 400, 400 }, 20000);
    waitForStandstill();
    var machineLabel = new CoordinateLabel(machine, 0);
    clickMenuItem(machineLabel, "Zero X Coordinate");
    // Requiring Y to stay nonzero proves that Zero X touched only the X axis.
    waitUntil(() => steps(0) == 0 && steps(1) != 0);
    clickMenuItem(machineLabel, "Zero All Coordinates");
    waitUntil(() => steps(1) == 0);
    var offsetLabel = new CoordinateLabel(machine, 2);
    offsetLabel.CoordinateStyle = CoordinateStyle.OffsetCoordinates;
    machine.Tool = new ToolDefinition();
    Assert.Equal("-1.0000 in", offsetLabel.Text);
    var partLabel = new CoordinateLabel(machine, 1);
    partLabel.CoordinateStyle = CoordinateStyle.PartCoordinates;
    machine.PartLocationLocked = true;
    machine.Commands.Jog.Start(new[] { 0, 400 }, 20000);
    waitForStandstill();
    // 400 steps read as 0.0400 in, which matches the 10000 steps an inch that SaveableItemsTests'
    // StepsPerMm also takes for the default definition.
    Assert.Equal("0.0400 in", partLabel.Text);
    clickMenuItem(partLabel, "Zero Y Coordinate");
    waitUntil(() => partLabel.Text == "0.0000 in");
    clickMenuItem(partLabel, "Zero All Coordinates");
    // Zeroing all part coordinates is expected to release the part-location lock set earlier.
    Assert.False(machine.PartLocationLocked);
  }

  internal static void clickMenuItem(Control control, string text)
  {
    // The menu is opened first so that its items are in their on-screen state, and Enabled is
    // asserted so that the test fails on an item a user could not click.
    control.ContextMenuStrip.Show(control, 0, 0);
    ToolStripItem item = control.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
    Assert.True(item.Enabled);
    item.PerformClick();
    control.ContextMenuStrip.Close();
  }

  [Fact]
  public void EmergencyStopStopsAJog()
  {
    // The jog target is far enough away that the move is still running when the emergency stop
    // arrives.
    machine.Commands.Jog.Start(new[] { 100000 }, 2000);
    waitUntil(() => machine.Status.IsMoveInProgress);
    new EStopButton(machine).PerformClick();
    waitForStandstill();
    Assert.True(logged("USBESTOP"));
  }

  [Fact]
  public void CompileAndRunButtonsAreEnabledByTheStatus()
  {
    // Home monitoring is off, so the SD card's validity alone decides whether compiling and
    // running are allowed.
    machine.IsHomeMonitored = false;
    machine.zeroSdCard();
    var compile = new CompileButton(machine);
    var run = new RunButton(machine);
    waitUntil(() => machine.Status.IsSdCardNotValid);
    Assert.False(compile.Enabled || run.Enabled);
    machine.eraseSdCard();
    waitUntil(() => compile.Enabled && run.Enabled);
  }

  [Fact]
  public void TheAboutBoxShowsSerialNumberAndFirmwareVersion()
  {
    machine.Enabled = false;
    var button = new MachineToolStripDropDownButton(machine);
    machine.refreshStatusAndRaiseEvent();
    machine.Enabled = true;
    button.DropDownItems.Cast<ToolStripItem>().Last().PerformClick();
    var about = Application.OpenForms.OfType<zenveDorControlPanel.AboutForm>().Last();
    Assert.Equal("Serial Number 20070", about.lblSerialNumber.Text);
    // Firmware version 2000 is shown as 2.0.0.0.
    Assert.Equal("Firmware Version 2.0.0.0", about.lblFirmVersion.Text);
    about.Close();
    machine.eraseSdCard();
    // With no alert menu left, About becomes the first drop-down item of a newly built button, so
    // alert items are placed ahead of it.
    waitUntil(() => machine.Status.IsSdCardValid && machine.Alerts.MenuItems == null);
    var withoutAlertMenu = new MachineToolStripDropDownButton(machine);
    machine.refreshStatusAndRaiseEvent();
    Assert.Equal("About", withoutAlertMenu.DropDownItems[0].Text);
  }

  class HomeForm : Form { }

  [Fact]
  public void HomeControlsOnOneFormShareTheMachineAndSetItHomed()
  {
    var form = new HomeForm();
    var withoutMachine = new HomeControl();
    var withMachine = new HomeControl();
    withMachine.Machine = machine;
    form.Controls.Add(withoutMachine);
    form.Controls.Add(withMachine);
    form.Show();
    // Once the form is shown, the HomeControl given no machine takes the one set on its sibling.
    Assert.Same(machine, withoutMachine.Machine);
    machine.IsHomeMonitored = true;
    Button[] buttons = { (Button)withoutMachine.Controls[0], (Button)withMachine.Controls[0] };
    waitUntil(() => buttons.All(b => b.Enabled));
    // Clicking either control's button homes the shared machine, which disables the buttons of
    // both controls.
    buttons[0].PerformClick();
    Assert.True(machine.Status.IsHomed);
    Assert.False(buttons.Any(b => b.Enabled));
    form.Dispose();
  }

  [Fact]
  public void TheControlPanelRebuildsItsAxesAndOutputsForANewDefinition()
  {
    var form = new zenveDorControlPanel.zenveDorControlPanelForm();
    var formMachine = (Machine)form.GetType().GetField("machine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    var definition = new MachineDefinition();
    definition.Axes = new[] { new Axis("X"), new Axis("Y"), new Axis("Z"), new Axis("A") };
    definition.Outputs = new[] { new Output(), new Output() };
    formMachine.Definition = definition;
    // Four axes give two jog buttons each and twelve axis name labels. Going back to the default
    // definition of three axes and one output gives 3 * 2 jog buttons and a single output button.
    Assert.Equal(4 * 2, all<JogButton>(form).Count());
    Assert.Equal(4 * 2 + 4, all<AxisNameLabel>(form).Count());
    Assert.Equal(2, all<OutputOnOffButton>(form).Count());
    formMachine.Definition = new MachineDefinition();
    Assert.Equal(3 * 2, all<JogButton>(form).Count());
    Assert.Single(all<OutputOnOffButton>(form));
    form.Dispose();
  }

  static System.Collections.Generic.IEnumerable<T> all<T>(Control control)
  {
    // The walk is depth-first and yields children before the control itself. The cast goes through
    // object because T carries no constraint.
    return control.Controls.Cast<Control>().SelectMany(c => all<T>(c)).Concat(control is T ? new[] { (T)(object)control } : new T[0]);
  }
}
