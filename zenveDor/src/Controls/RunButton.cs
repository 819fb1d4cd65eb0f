/*
 * Button that moves to the part and runs the SD card program, enabled only while that command is
 * ready.
 */
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class RunButton : MachineButton
	{
		protected override void click()
		{
			base.click();
			// Asks for confirmation only when the part location isn't locked.
			if (!Machine.PartLocationLocked)
			{
				string message = "Is the tool in the correct position?";
				DialogResult result = MessageBox.Show(message, message, MessageBoxButtons.OKCancel);
				// Any answer but OK cancels the run.
				if (result != DialogResult.OK)
					return;
			}
			Machine.Commands.RunSdCard.MoveToPartAndRun();
		}

		protected override void statusChanged()
		{
			base.statusChanged();
			Enabled = Machine.Commands.RunSdCard.IsReady;
		}

		public RunButton(Machine setMachine)
			: base(setMachine)
		{
			statusChanged();
		}
	}
}
