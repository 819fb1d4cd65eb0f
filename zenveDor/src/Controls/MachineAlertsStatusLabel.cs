/*
 * Status strip label showing the machine's alert text and colour, refreshed on status changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachineAlertsStatusLabel : ToolStripStatusLabel
	{
		MachineProperty mp;

		void statusChanged()
		{
			// Writes go through base.Text because this class's Text setter ignores assignments,
			// which also makes the placeholder set in the constructor have no effect.
			if (Text != Machine.Alerts.Text)
				base.Text = Machine.Alerts.Text;
			if (BackColor != Machine.Alerts.Color)
				BackColor = Machine.Alerts.Color;
		}


		public MachineAlertsStatusLabel(Machine setMachine)
		{
			Font = new Font(Font, FontStyle.Bold);
			this.AutoSize = true;
			Text = "MachineAlertsStatusLabel";
			// No control or definition handler is given; only status changes are handled.
			mp = new MachineProperty(setMachine, null, null, new ActionHandler(statusChanged));
		}

		public Machine Machine
		{
			get { return mp.Machine; }
			set { mp.Machine = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			set {}
		}
	}
}
