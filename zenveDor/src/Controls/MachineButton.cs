using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A button bound to a machine; a click runs click() through Machine.doAction. A subclass may set
	/// its own MachineProperty with setMp.
	/// </summary>
	public class MachineButton : Button
	{
		protected MachineProperty mp;

		protected virtual void click() { }

		protected virtual void definitionChanged()
		{
			statusChanged();
		}

		protected virtual void statusChanged() { }

		protected MachineButton()
		{
			AutoSize = true;
			Click += delegate { Machine.doAction(this, click); };
		}

		public MachineButton(Machine setMachine)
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
