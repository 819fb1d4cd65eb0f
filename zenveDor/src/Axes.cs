/*
 * Keeps the live state of each configured axis and the value types used to describe ranges and
 * tools. Axes holds one AxisState per axis in the machine definition, and Machine rebuilds that
 * set whenever its definition changes. AxisState turns the raw step count that Machine copies in
 * from firmware into millimetre positions: it subtracts a tool length offset on axis index 2 and
 * measures positions against a part location. It also formats these values in the definition's
 * entered units. Extent keeps an ordered Mm min/max pair, and ToolDefinition stores diameter and
 * length offset as Mm values set through formatted strings.
 */
namespace zenveDor {
	using System;
	using System.Collections;
	public class Axes {
		/// <summary>
		/// Null until reconfigure runs, so Length, the indexer, enumeration and VelRegs all depend
		/// on Machine having assigned a Definition first.
		/// </summary>
		AxisState[] axes;
		Machine machine;
		internal Axes(Machine setMachine) { machine = setMachine; }
		/// <summary>
		/// Rebuilds every AxisState from scratch, so step counts, part locations, part extents and
		/// step compilers all start over. Each state gets the index of its slot as its Id.
		/// </summary>
		internal void reconfigure() {
			axes = new AxisState[machine.Definition.Axes.Length];
			for (int axisNumber = 0; axisNumber < machine.Definition.Axes.Length; ++axisNumber) {
				axes[axisNumber] = new AxisState(machine, axisNumber);
			}
		}
		public int Length {
			get { return axes.Length; }
		}
		public AxisState this[int id] {
			get {
				// Any failure of the array access is rethrown as ArgumentOutOfRangeException,
				// whether the index is outside the array or the array has not been built yet.
				try { return axes[id]; }
				catch
				{
					throw new ArgumentOutOfRangeException("Axis Number", id, "Axis is not configured");
				}
			}
			set {
				try
				{
					axes[id] = value;
				}
				catch
				{
					throw new ArgumentOutOfRangeException("Axis Number", id, "Axis is not configured");
				}
			}
		}
		public IEnumerator GetEnumerator() {
			foreach (AxisState a in axes) {
				yield return a;
			}
		}
		internal short[] VelRegs {
			get {
				// Each register is stored at its axis Id, and Id always equals the slot index set
				// in reconfigure, so every entry is filled.
				short[] r = new short[this.Length];
				foreach(AxisState a in axes) {
					r[a.Id] = a.VelReg;
				}
				return r;
			}
		}
	}
	public class AxisState {
		int id;
		int currentSteps;
		Machine machine;
		/// <summary>
		/// compilerRestart replaces this with a fresh instance rather than resetting it.
		/// </summary>
		StepCompiler stepCompiler = new StepCompiler();
		Extent partExtent = new Extent();
		double partLocationInMm;
		public AxisState(Machine setMachine, int setId) {
			machine = setMachine;
			id = setId;
		}
		internal void compilerMoveTo(double x) { stepCompiler.moveTo(x); }
		internal void compilerRestart() { stepCompiler = new StepCompiler(); }
		internal short VelReg { get { return stepCompiler.VelReg; } }
		/// <summary>
		/// Converts a millimetre value through the axis definition's inEnteredUnits and formats it
		/// with the machine's precision format string and the axis unit label.
		/// </summary>
		private String doubleInUnitsString(double value)
		{
			return String.Format(
				machine.Definition.PrecisionFormatString,
				Definition.inEnteredUnits(value),
				Definition.EnteredUnitString);
		}
		public String OffsetPositionInEnteredUnitsString
		{ 
			get 
			{
				return doubleInUnitsString(OffsetPositionInMm);
			} 
		}
		public double OffsetPositionInMm
		{
			get {
				// The tool length offset applies only to axis index 2, and only while a tool is
				// selected. For example, a position of 50 mm with a 25.4 mm offset reads 24.6 mm.
				double toolLengthOffset = id == 2 && machine.Tool != null ? machine.Tool.LengthOffsetInMm : 0;
				return PositionInMm - toolLengthOffset;
			}
		}
		public double PositionInMm
		{
			// The cast makes the division floating point, so 4003 steps at 200 steps/mm gives
			// 20.015 mm rather than a truncated 20.
			get { return currentSteps / (double)Definition.StepPerMm; }
		}
		public String PositionInEnteredUnitsString
		{
			get
			{
				return doubleInUnitsString(PositionInMm);
			}
		}
		public double PartLocationInMm
		{
			get { return partLocationInMm; }
			set { partLocationInMm = value; }
		}
		public double PartPositionInMm
		{
			// Machine.refreshStatus calls CopyPartPosition on every refresh while part locations
			// are unlocked, so this value reads zero until PartLocationLocked is set.
			get { return PositionInMm - partLocationInMm; }
		}
		public String PartPositionInEnteredUnitsString
		{
			get
			{
				return doubleInUnitsString(PartPositionInMm);
			}
		}
		public Extent PartExtent {
			get { return partExtent; }
			set { partExtent = value; }
		}
		public void CopyPartPosition()
		{
			partLocationInMm = PositionInMm;
		}
		internal int CurrentSteps {
			get { return currentSteps; } 
			set { currentSteps = value; }
		}
		public int Id {
			get { return id; }
		}
		public Axis Definition {
			// Looked up from the machine's current definition on every access rather than cached.
			get { return machine.Definition.Axes[Id]; }
		}
		public Extent Limits {
			get {
				return Definition.Limits;
			}
		}
	}
	[Serializable()]
	public class Extent {
		Mm min;
		Mm max;
		public Extent() {
			min = new Mm();
			max = new Mm();
		}
		public Extent(Extent another) {
			// Makes new Mm copies so that editing one extent never changes the other.
			min = new Mm(another.min);
			max = new Mm(another.max);
		}
		public ExtentAsDoubles DistancesInMm
		{
			// Returns a fresh snapshot; changing the returned object does not change this extent.
			get { return new ExtentAsDoubles(min,max); }
		}
		/// <summary>
		/// Widens the range to include x and never narrows it. For example, with min 0 and max 10,
		/// including -3 gives min -3 and max 10.
		/// </summary>
		internal void includeMm(double x)
		{
			min.Quantity = Math.Min(min, x);
			max.Quantity = Math.Max(max, x);
		}
		public Mm Max { get { return max; }
			set {
				max = value;
				// Setting Max below Min pulls Min down to a copy of it, so Min never exceeds Max.
				if (min > max)
					min = new Mm(max);
			}
		}
		public Mm Min { get { return min; }
			set {
				min = value;
				// Setting Min above Max pushes Max up to a copy of it, keeping the same ordering.
				if (min > max)
					max = new Mm(min);
			}
		}
		public double WidthInMm
		{
			// Computed from the two Mm bounds, so it is never negative while the setters keep min
			// at or below max.
			get{ return max - min; }
		}
	}
	public class ExtentAsDoubles
	{
		double min;
		double max;
		public ExtentAsDoubles(double setMin, double setMax)
		{
			min = setMin;
			max = setMax;
		}
		internal double Min { get { return min; } set { min = value; } }
		internal double Max { get { return max; } set { max = value; } }
	}
	[Serializable()]
	public class ToolDefinition : SaveableItem {
		string comment;
		Mm diameter;
		Mm lengthOffset;
		uint toolNumber;
		/// <summary>
		/// A new tool starts with a quarter-inch diameter and a one-inch length offset, both set as
		/// text so that Mm parses and converts them.
		/// </summary>
		public ToolDefinition() {
			diameter = new Mm();
			diameter.FormattedString = "0.25 in";
			lengthOffset = new Mm();
			lengthOffset.FormattedString = "1 in";
		}
		/// <summary>
		/// Copies the Mm values so that an edited copy does not change the saved item it came from.
		/// </summary>
		private ToolDefinition(ToolDefinition another) {
			this.name = another.name;
			this.comment = another.comment;
			this.diameter = new Mm(another.diameter);
			this.lengthOffset = new Mm(another.lengthOffset);
		}
		internal override SaveableItem copySaveableItem() {
			return new ToolDefinition(this);
		}
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}
		public string Diameter
		{
			get {
				return diameter.FormattedString;
			}
			set {
				diameter.FormattedString = value;
			}
		}
		/// <summary>
		/// Quantity is the millimetre value behind the formatted string.
		/// </summary>
		internal double DiameterInMm {
			get { return diameter.Quantity; }
		}
		public string LengthOffset
		{
			get {
				return lengthOffset.FormattedString;
			}
			set {
				lengthOffset.FormattedString = value;
			}
		}
		internal double LengthOffsetInMm
		{
			get { return lengthOffset.Quantity; }
		}
	}
}
