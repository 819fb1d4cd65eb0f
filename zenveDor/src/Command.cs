namespace zenveDor {
	using System.IO;
	using System.Windows.Forms;
	public class Command
	{
		protected Machine machine;
		internal Command(Machine setMachine)
		{
			machine = setMachine;
		}
		public bool IsReadyOrRunning {
			// Combines the two virtual checks, so subclasses only override IsReady and IsRunning.
			get { return IsReady || IsRunning; }
		}
		public virtual bool IsReady
		{
			get { return false; }
		}
		public virtual bool IsRunning { 
			get { return false; }
		}
	}
	
	/// <summary>
	/// Command CompileToSdCard validates conditions and invokes the GCode Compiler
	/// </summary>
	public class CompileToSdCard : Command
	{
		OpenFileDialog compileGCodeFileDialog;
		GCodeCompiler compiler;
		public CompileToSdCard(Machine setMachine) : base(setMachine) {
		}
		public override bool IsReady {
			get { return machine.Status.IsSdCardReadyForCompile; }
		}
		/// <summary>
		/// False before the first compile and again once the compiler sets done.
		/// </summary>
		public override bool IsRunning { get { return (compiler != null && ! compiler.done); } }
		public string SelectFileName()
		{
			compileGCodeFileDialog = new OpenFileDialog();
			compileGCodeFileDialog.DefaultExt = "ngc";
			compileGCodeFileDialog.Filter = "DeskCNC Files|*.dnc|Model Master Files|*.mmg|EMC G Code Files|*.ngc|ISO Files|*.iso|TAP Files|*.tap|All Files|*.*";
			compileGCodeFileDialog.Title = "Select G Code File";
			// A cancelled dialog yields an empty string, which callers must treat as no selection.
			if (compileGCodeFileDialog.ShowDialog() == DialogResult.OK)
				return compileGCodeFileDialog.FileName;
			else
				return "";
		}
		public void CompileToSDCard(string fileName)
		{
			// Throws ApplicationException if the card is not ready, before any compiler is
			// created.
			machine.require(machine.Status.IsSdCardReadyForCompile);
			compiler = new GCodeCompiler(machine, fileName, machine.DebugEnabled);
			compiler.startCompileToSDCard();
		}
		/// <summary>
		/// Stops the compiler directly and is used by Machine.close; RequestStop only sets a flag
		/// and is used by eStop.
		/// </summary>
		internal void stopCompiler()
		{
			if (compiler != null)
				compiler.stop();
		}
		public void RequestStop()
		{
			if (compiler != null)
				compiler.requestStop = true;
		}
		public int PercentComplete {
			get {
				if (IsRunning)
					return compiler.percentComplete;
				else
					return 0;
			}
		}
	}
}
