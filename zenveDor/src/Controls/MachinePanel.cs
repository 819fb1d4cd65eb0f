/*
 * Panel base class that binds to a Machine through a MachineProperty. The property calls the
 * overridable definitionChanged and statusChanged, which subclasses replace.
 */
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachinePanel : Panel
	{
		internal MachineProperty mp;

		protected virtual void definitionChanged() { }

		protected virtual void statusChanged() { }

		public MachinePanel(Machine setMachine)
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
