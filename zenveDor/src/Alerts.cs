/*
 * Chooses the one status text, colour and optional menu shown for a machine, by a fixed priority.
 * The order is: no machine, disabled, not connected, loader mode, firmware out of date, no card,
 * invalid card, not homed, part running, compiling, firmware updating, and otherwise operational.
 * Text, Color and MenuItems return whatever the last determineTextAndColor call left, so they are
 * null or default before the first call. The bool properties are thin views over Machine.Status
 * and Machine.Commands, and those are what the checks read.
 */
namespace zenveDor {
  public class Alerts {
    internal void determineTextAndColor() {
      // Every check below dereferences Machine, so this case must come first.
      if (Machine == null) {
        text  = "Please set machine property";
        color = System.Drawing.Color.White;
        menuItems = null;
        return;
      }
      if (!Machine.Enabled) {
        // As with the firmware case, the menu array is built only when the text changes. A
        // repeated call keeps the same items.
        if (text != "Machine is not enabled") {
          text  = "Machine is not enabled";
          color = System.Drawing.Color.Red;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
            new System.Windows.Forms.ToolStripMenuItem("Enable machine", null,
              (sender, e) => { Machine.Enabled = true; }),
          };
        }
        return;
      }
      // A missing link is reported before loader mode, and before any check that reads the card or
      // firmware state.
      if (Machine.Alerts.ZenveDorHasNoPowerOrUsbCableIsNotConnected) {
        text      = "Please check zenveDor power and USB cable";
        color     = System.Drawing.Color.Pink;
        menuItems = null;
        return;
      }
      // Loader mode comes before the firmware and card checks. In that mode those checks read
      // values meant for firmware mode.
      if (Machine.Alerts.LoaderIsActive) {
        text      = "Presently in loader mode";
        color     = System.Drawing.Color.LimeGreen;
        menuItems = null;
        return;
      }
      // FirmwareIsOutOfDate reads IsFirmwareAcceptable. That property judges the version again
      // when the firmware reports a new one, and it also changes firmwareIsOutOfDateText, which is
      // compared just below.
      if (Machine.Alerts.FirmwareIsOutOfDate) {
        if (text != Machine.Status.firmwareIsOutOfDateText) {
          // Avoid creating more than one set of menu items with the same text,
          // or the menu code will get confused.
          text              = Machine.Status.firmwareIsOutOfDateText;
          color             = System.Drawing.Color.Pink;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
             new System.Windows.Forms.ToolStripMenuItem("Update Firmware", null, (sender, e) =>
               { Machine.Commands.UpdateFirmware.Update(); }),
             new System.Windows.Forms.ToolStripMenuItem("Accept Firmware As It Is", null, (sender, e) =>
               { Machine.Status.IsFirmwareAcceptable = true; }),
          };
        }
        return;
      }
      // IsSdCardNotLatched is also true whenever the link is not in firmware mode. So once the
      // checks above pass, a link in neither loader nor firmware mode ends up with this text.
      if (Machine.Alerts.SdCardIsNotInserted) {
        text = "Please insert SD card";
        color = System.Drawing.Color.Yellow;
        menuItems = null;
        return;
      }
      if (Machine.Alerts.SdCardIsNotValid) {
        if (text != "SD card is invalid") {
          text = "SD card is invalid";
          color = System.Drawing.Color.Pink;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
             new System.Windows.Forms.ToolStripMenuItem("Erase SD Card", null, (sender, e) =>
               { Machine.eraseSdCard(); }),
          };
        }
        return;
      }
      // Not homed is only reported while the jog command is ready or running.
      if (Machine.Alerts.MachineIsNotHomed) {
        text = "Machine is ready to be homed";
        color = System.Drawing.Color.PaleTurquoise;
        menuItems = null;
        return;
      }
      // Running, compiling and firmware update are checked in that order, so at most one of them
      // is shown.
      if (Machine.Commands.RunSdCard.IsRunning) {
        text = "Running part file";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      if (Machine.Commands.CompileToSdCard.IsRunning) {
        text = "Compiling part file";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      if (Machine.Commands.UpdateFirmware.IsRunning) {
        text = "Updating firmware";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      // The fallback when nothing above applies. Its menu is cleared, like every case without
      // actions.
      text = "Machine is operational";
      color = System.Drawing.Color.PaleGreen;
      menuItems = null;
    }
    public Alerts(Machine setMachine) {
      Machine = setMachine;
    }
    internal string Text {
      get {
        return text;
      }
    }
    internal System.Drawing.Color Color {
      get {
        return color;
      }
    }
    internal System.Windows.Forms.ToolStripMenuItem[] MenuItems {
      get {
        return menuItems;
      }
    }
    public bool FirmwareIsOutOfDate {
      get {
        return ! Machine.Status.IsFirmwareAcceptable;
      }
    }
    public bool LoaderIsActive {
      get {
        return Machine.Status.IsLoaderMode;
      }
    }
    public bool ZenveDorHasNoPowerOrUsbCableIsNotConnected {
      get {
        return ! Machine.Status.IsConnected;
      }
    }
    /// <summary>
    /// True only when jogging is possible and the machine is not homed.
    /// </summary>
    public bool MachineIsNotHomed {
      get {
        return Machine.Commands.Jog.IsReadyOrRunning &&
          ! Machine.Status.IsHomed;
      }
    }
    public bool SdCardIsNotInserted {
      get {
        return Machine.Status.IsSdCardNotLatched;
      }
    }
    public bool SdCardIsNotValid {
      get {
        return Machine.Status.IsSdCardNotValid;
      }
    }
    /// <summary>
    /// Set only by determineTextAndColor.
    /// </summary>
    private System.Drawing.Color color;
    private Machine              Machine;
    private System.Windows.Forms.ToolStripMenuItem[] menuItems;
    private string               text;
  }
}
