/*
 * Button that jogs one axis in the + or - direction. Pressing starts a jog, releasing stops it,
 * and the button is enabled while the jog command is ready or running.
 */
namespace zenveDor.Controls
{
	public class JogButton : AxisButton
	{
		#region Variables.
		private bool negative;
		#endregion

		#region Event Handling.
		protected override void definitionChanged()
		{
			Text = string.Format("{0} {1}", ap.AxisName, Negative ? "-" : "+");
		}

		// Override for touch screen behavior.
		protected override void mouseDown()
		{
			// Distance in steps is twice the axis limit width, e.g. 100 mm wide at 80 steps/mm
			// gives 16000 steps.
			double jogDistance = 2 * Axis.Definition.Limits.WidthInMm * (double)Axis.Definition.StepPerMm;

			Machine.Log.add("jogDistance " + jogDistance.ToString());
			int[] jogDistances = new int[Machine.Axes.Length];
			// Only this axis gets a nonzero distance; the sign comes from Negative, and every
			// other axis stays at 0.
			jogDistances[ap.AxisId] = (Negative ? -1 : 1) * (int)jogDistance;
			// The velocity is scaled by the machine's jog fraction, then cast to ushort for Start.
			double jogVelocity = Axis.Definition.MaxVelocityInStepsPerSecond * Machine.JogVelocityFraction;
			Machine.Commands.Jog.Start(jogDistances, (ushort)jogVelocity);
		}

		// Override for touch screen behavior.
		protected override void mouseUp()
		{
			Machine.Commands.Jog.Stop();
		}

		protected override void statusChanged()
		{
			Enabled = Machine.Commands.Jog.IsReadyOrRunning;
		}
		#endregion

		public JogButton(Machine setMachine, int setAxisId)
			: base(setMachine, setAxisId)
		{
			// This constructor leaves Negative false, so the label shows "+".
			mp.definitionChanged(null, null);
		}

		public JogButton(Machine setMachine, int setAxisId, bool setNegative)
			: base(setMachine, setAxisId)
		{
			// Set before the refresh so the label shows the right sign.
			negative = setNegative;
			mp.definitionChanged(null, null);
		}

		#region Properties.
		public bool Negative
		{
			get { return negative; }

			set { negative = value; }
		}
		#endregion
	}
}
