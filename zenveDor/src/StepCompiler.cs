namespace zenveDor {
	/// <summary>
	/// Turns one axis's compiled position in steps, given at each 1 ms tick, into VelReg, the whole
	/// steps to move in that tick; the fraction left over is carried into the next tick.
	/// </summary>
	internal class StepCompiler {
		long stepsMoved;
		short velReg;
		internal void moveTo(double position) {
			// The cast drops the fraction toward zero, so it stays in position - stepsMoved.
			velReg = (short)(position - stepsMoved);
			stepsMoved += velReg;
		}
		internal short VelReg {
			get { return velReg; }
		}
	}
}
