/*
 * Button that starts a firmware update on click and is enabled only while the update command
 * reports ready.
 */
namespace zenveDor.Controls
{
	public class UpdateFirmwareButton : MachineButton
	{
		protected override void click()
		{
			base.click();
			Machine.Commands.UpdateFirmware.Update();
		}

		protected override void statusChanged()
		{
			base.statusChanged();
			Enabled = Machine.Commands.UpdateFirmware.IsReady;
		}

		public UpdateFirmwareButton(Machine setMachine)
			: base(setMachine)
		{
			statusChanged();
		}
	}
}
