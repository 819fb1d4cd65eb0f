/*
 * Runs a firmware update on a connected machine: Update starts a FirmwareUpdater, and IsRunning
 * and PercentComplete read its progress until it reports done.
 */
namespace zenveDor {
  public class UpdateFirmware : Command {
    private FirmwareUpdater updater;
    public UpdateFirmware(Machine setMachine)
      : base(setMachine) {
    }
    public override bool IsReady {
      get {
        return machine.Status.IsConnected;
      }
    }
    public override bool IsRunning {
      get {
        return updater != null && ! updater.done;
      }
    }
    public void Update() {
      machine.require(machine.Status.IsConnected);
      updater = new FirmwareUpdater(machine.Log, machine.zenveDor);
      updater.startUpdate();
    }
    public int PercentComplete {
      get {
        // This is 0 both before any Update and after the updater is done.
        if (IsRunning) {
          return updater.percentComplete;
        } else {
          return 0;
        }
      }
    }
  }
}
