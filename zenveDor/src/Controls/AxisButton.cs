using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A MachineButton for one axis; mouseDown() and mouseUp() run through Machine.doAction when the
	/// mouse button is pressed and released on it.
	/// </summary>
	public class AxisButton : MachineButton
	{
		internal AxisProperty ap
		{
			get { return (AxisProperty)mp; }
		}

		protected virtual void mouseDown() { }

		protected virtual void mouseUp() { }

		public AxisButton(Machine setMachine, int setAxisId)
		{
			setMp(new AxisProperty(setMachine, this, new ActionHandler(definitionChanged), new ActionHandler(statusChanged), setAxisId));
			MouseDown += delegate { Machine.doAction(this, mouseDown); };
			MouseUp += delegate { Machine.doAction(this, mouseUp); };
		}

		public AxisState Axis
		{
			get { return ap.Axis; }
		}
	}
}
