/*
 * Label tied to one axis of a machine; its AxisProperty sends that axis's definition and status
 * changes to the overridable handlers.
 */
namespace zenveDor.Controls
{
	public class AxisLabel:MachineLabel
	{
		internal AxisProperty ap
		{
			get { return (AxisProperty)mp; }
		}
		public AxisLabel(Machine setMachine, int setAxisId)
		{
			setMp(new AxisProperty(setMachine, this, new ActionHandler(definitionChanged), new ActionHandler(statusChanged), setAxisId));
		}

		public int AxisId
		{
			get { return ap.AxisId; }
			set { ap.AxisId = value; }
		}
	}
}
