/*
 * Label showing the machine velocity text, refreshed on every status change.
 */
using System.Windows.Forms;

namespace zenveDor.Controls
{
	public class MachineVelocityLabel : MachineLabel
	{
		#region Event Handling.
		protected override void statusChanged()
		{
			base.statusChanged();
			Text = Machine.Status.VelocityInUnitsString;
		}
		#endregion

		/// <summary>
		/// Without a machine, it builds one from a new default MachineDefinition.
		/// </summary>
		public MachineVelocityLabel()
			: base(new Machine(new MachineDefinition()))
		{
			statusChanged();
		}

		public MachineVelocityLabel(Machine setMachine)
			: base(setMachine)
		{
			statusChanged();
		}
	}
}
