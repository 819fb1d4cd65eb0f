/*
 * Progress bar that shows firmware update progress, else SD-card compile progress, else zero.
 * Firmware update wins if both are running.
 */
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachineToolStripProgressBar : ToolStripProgressBar
	{
		MachineProperty mp;

		void statusChanged()
		{
			if (Machine.Commands.UpdateFirmware.IsRunning)
				Value = Machine.Commands.UpdateFirmware.PercentComplete;
			else if (Machine.Commands.CompileToSdCard.IsRunning)
				Value = Machine.Commands.CompileToSdCard.PercentComplete;
			else
				Value = 0;
		}

		public MachineToolStripProgressBar(Machine setMachine)
		{
			mp = new MachineProperty(setMachine, null, null, new ActionHandler(statusChanged));
		}

		public Machine Machine
		{
			get { return mp.Machine; }
			set { mp.Machine = value; }
		}
	}
}
