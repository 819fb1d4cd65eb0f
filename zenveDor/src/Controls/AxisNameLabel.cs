/*
 * Shows an axis's name on that axis's colour, refreshed on every definition change.
 */
using System.Windows.Forms;
using System.Drawing;

namespace zenveDor.Controls
{
	public class AxisNameLabel : AxisLabel
	{
		protected override void definitionChanged()
		{
			base.definitionChanged();
			Text = ap.AxisName;
			BackColor = ap.Color;
		}
		public AxisNameLabel(Machine setMachine, int setAxisId)
			: base(setMachine, setAxisId)
		{
			// Initial refresh so the name and colour are set before any change arrives.
			mp.definitionChanged(null, null);
		}
	}
}
