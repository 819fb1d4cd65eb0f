/*
 * Button that toggles one output on each click and shows that output's on or off label. It is
 * enabled while the jog command is ready or running.
 */
using zenveDor;

namespace zenveDor.Controls
{
	public class OutputOnOffButton : OutputButton
	{
		protected override void click()
		{
			base.click();
			OutputState os = this.OutputState;
			// Flips the stored state.
			os.State = os.State == false;
			// Refreshes the label right away.
			statusChanged();
		}

		protected override void statusChanged()
		{
			base.statusChanged();
			this.Enabled = this.Machine.Commands.Jog.IsReadyOrRunning;
			string s = string.Format("{0}", OutputState.State ? Output.OnLabel : Output.OffLabel);
			if (s != Text)
				Text = s;
		}

		public OutputOnOffButton(Machine setMachine, int setOutputId)
			: base(setMachine, setOutputId)
		{
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
			mp.definitionChanged(null, null);
		}
	}
}
