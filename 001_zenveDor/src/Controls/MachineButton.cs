using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A button bound to a machine; a click runs click() through Machine.doAction.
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

		public MachineButton(Machine setMachine)
		{
			AutoSize = true;
			mp = new MachineProperty(setMachine, this, new ActionHandler(definitionChanged), new ActionHandler(statusChanged));
			Click += delegate { Machine.doAction(this, click); };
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
