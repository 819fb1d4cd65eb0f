using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A label bound to a machine; a subclass may set its own MachineProperty with setMp.
	/// </summary>
	public class MachineLabel : Label
	{
		protected MachineProperty mp;

		protected virtual void definitionChanged()
		{
			statusChanged();
		}

		protected virtual void statusChanged() { }

		public MachineLabel()
		{
			AutoSize = true;
		}

		public MachineLabel(Machine setMachine)
			: this()
		{
			setMp(new MachineProperty(setMachine, this, new ActionHandler(definitionChanged), new ActionHandler(statusChanged)));
		}

		protected void setMp(MachineProperty setMachineProperty)
		{
			mp = setMachineProperty;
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
