/*
 * Binds a control to one axis of the machine, chosen by index. It gives the axis's state, name,
 * colour and position strings. IsDefined stops change handlers once the definition has fewer axes
 * than the index.
 */
using System.Drawing;
using System.Windows.Forms;

namespace zenveDor.Controls
{
	/// <summary>
	/// A MachineProperty for one axis of the machine.
	/// </summary>
	public class AxisProperty : MachineProperty
	{
		/// <summary>
		/// Six colours, one for each axis id from 0 to 5.
		/// </summary>
		static readonly Color[] colors = { Color.LightCoral, Color.LightGreen, Color.LightSkyBlue, Color.Khaki, Color.Plum, Color.Aquamarine };
		int axisId;

		public AxisProperty(Machine setMachine, Control setControl, ActionHandler setDefinitionChanged, ActionHandler setStatusChanged, int setAxisId)
			: base(setMachine, setControl, setDefinitionChanged, setStatusChanged)
		{
			axisId = setAxisId;
			// Checked on each change, so removing axes turns this property's handlers off rather
			// than indexing past the array.
			IsDefined = delegate { return axisId < Machine.Axes.Length; };
		}

		public AxisState Axis
		{
			get { return Machine.Axes[axisId]; }
		}

		public int AxisId
		{
			get { return axisId; }
			set { axisId = value; }
		}

		public string AxisName
		{
			get { return Axis.Definition.AxisName; }
		}

		/// <summary>
		/// The back colour of the axis name label, one for each axis id.
		/// </summary>
		public Color Color
		{
			// An axisId of 6 or more has no colour here.
			get { return colors[axisId]; }
		}

		public string OffsetPositionInEnteredUnitsString
		{
			get { return Axis.OffsetPositionInEnteredUnitsString; }
		}

		public string PartPositionInEnteredUnitsString
		{
			get { return Axis.PartPositionInEnteredUnitsString; }
		}

		public string PositionInEnteredUnitsString
		{
			get { return Axis.PositionInEnteredUnitsString; }
		}
	}
}
