/*
 * A combo box wired through MachineProperty to the machine's definition and status changes. A
 * definition change runs statusChanged, which does nothing until a subclass overrides it.
 */
using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A combo box bound to a machine.
	/// </summary>
	public class MachineComboBox : ComboBox
	{
		protected MachineProperty mp;

		protected virtual void definitionChanged()
		{
			statusChanged();
		}

		protected virtual void statusChanged() { }

		public MachineComboBox(Machine setMachine)
		{
			mp = new MachineProperty(setMachine, this, new ActionHandler(definitionChanged), new ActionHandler(statusChanged));
		}

		public Machine Machine
		{
			get { return mp.Machine; }
			set { mp.Machine = value; }
		}

		public MachineProperty Mp
		{
			get { return mp; }
		}
	}
}
