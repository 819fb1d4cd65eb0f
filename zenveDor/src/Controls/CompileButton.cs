/*
 * Button that asks for a file and compiles it to the SD card, enabled only while that command is
 * ready.
 */
namespace zenveDor.Controls
{
	public class CompileButton : MachineButton
	{
		protected override void click()
		{
			base.click();
			string fileName = Machine.Commands.CompileToSdCard.SelectFileName();
			// An empty file name skips the compile.
			if (fileName != "")
				Machine.Commands.CompileToSdCard.CompileToSDCard(fileName);
		}

		protected override void statusChanged()
		{
			base.statusChanged();
			Enabled = Machine.Commands.CompileToSdCard.IsReady;
		}

		public CompileButton(Machine setMachine)
			: base(setMachine)
		{
			statusChanged();
		}
	}
}
