namespace zenveDor.Controls
{
	/// <summary>
	/// A MachineButton for one output bit of the machine.
	/// </summary>
	public class OutputButton : MachineButton
	{
		int outputId;

		public OutputButton(Machine setMachine, int setOutputId)
			: base(setMachine)
		{
			outputId = setOutputId;
			mp.IsDefined = delegate { return outputId < Machine.Definition.Outputs.Length; };
		}

		public Output Output
		{
			get { return Machine.Definition.Outputs[outputId]; }
		}

		internal OutputState OutputState
		{
			get { return Machine.zenveDor.outputStates[outputId]; }
		}
	}
}
