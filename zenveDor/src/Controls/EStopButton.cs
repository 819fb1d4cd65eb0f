/*
 * Button that calls the machine's emergency stop on each click.
 */
namespace zenveDor.Controls
{
	public class EStopButton : MachineButton
	{
		protected override void click()
		{
			base.click();
			this.Machine.eStop();
		}
		
		public EStopButton(Machine setMachine) : base(setMachine)
		{
		}
	}
}
