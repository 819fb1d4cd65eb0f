using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace zenveDor {
  /// <summary>
  /// Axis settings held as unit-bearing properties; the string properties below parse and format
  /// through those objects, so an assignment with a bad value or unknown unit throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  [Serializable]
  public class Axis {
    public Axis() {
      setDefaults();
    }
    /// <summary>
    /// Deep copy: every unit property is rebuilt, so editing the copy leaves the source axis
    /// untouched. Names are strings and are shared as-is.
    /// </summary>
    public Axis(Axis another) {
      home                 = new Mm(another.home);
      homeOffset           = new Mm(another.homeOffset);
      homeSearchVelocity   = new MmPerSec(another.homeSearchVelocity);
      limits = new Extent(another.limits);
      maxAcceleration      = new MmPerSecPerSec(another.maxAcceleration);
      maxVelocity          = new MmPerSec(another.maxVelocity);
      name                 = another.name;
      stepPerMm            = new StepPerMm(another.stepPerMm);
    }
    public Axis(string setName) {
      setDefaults();
      name = setName;
    }
    public string AxisName {
      get {
        return name;
      }
      set {
        name = value;
      }
    }
    public string Home {
      get {
        return home.FormattedString;
      }
      set {
        home.FormattedString = value;
      }
    }
    public string HomeOffset {
      get {
        return homeOffset.FormattedString;
      }
      set {
        homeOffset.FormattedString = value;
      }
    }
    public string HomeSearchVelocity {
      get {
        return homeSearchVelocity.FormattedString;
      }
      set {
        homeSearchVelocity.FormattedString = value;
      }
    }
    public string LimitMax {
      get {
        return limits.Max.FormattedString;
      }
      set {
        limits.Max.FormattedString = value;
      }
    }
    public string LimitMin {
      get {
        return limits.Min.FormattedString;
      }
      set {
        limits.Min.FormattedString = value;
      }
    }
    public string MaxAcceleration {
      get {
        return maxAcceleration.FormattedString;
      }
      set {
        maxAcceleration.FormattedString = value;
      }
    }
    public string MaxVelocity {
      get {
        return maxVelocity.FormattedString;
      }
      set {
        maxVelocity.FormattedString = value;
      }
    }
    public string StepRatio {
      get {
        return stepPerMm.FormattedString;
      }
      set {
        stepPerMm.FormattedString = value;
      }
    }
    public override string ToString() {
      return AxisName;
    }
    internal string EnteredUnitString {
      get {
        return limits.Min.EnteredUnitString;
      }
    }
    /// <summary>
    /// Converts a base-unit value into whatever unit the user last typed for the minimum limit, so
    /// every value for the axis is shown in that one unit.
    /// </summary>
    internal double inEnteredUnits(double value) {
      return limits.Min.inEnteredUnits(value);
    }
    internal double MaxVelocityInStepsPerSecond {
      get {
        // Both operands are stored in base units (mm/s and step/mm), so the product is steps per
        // second. For example, 10 in/min is about 4.233 mm/s; at 10000 step/in (about 393.7
        // step/mm) that gives about 1666.7 steps/s.
        return (double)maxVelocity * (double)stepPerMm;
      }
    }
    internal Extent Limits {
      get {
        return limits;
      }
    }
    internal StepPerMm StepPerMm {
      get {
        return stepPerMm;
      }
    }
    private Mm        home                = new Mm();
    private Mm        homeOffset          = new Mm();
    private MmPerSec  homeSearchVelocity  = new MmPerSec();
    internal MmPerSecPerSec maxAcceleration;
    internal MmPerSec maxVelocity;
    private string    name;
    private Extent    limits                = new Extent();
    private StepPerMm stepPerMm             = new StepPerMm();
    /// <summary>
    /// The two motion limits are created here rather than at declaration so they can reject
    /// negative input before the default strings below are parsed.
    /// </summary>
    private void setDefaults() {
      maxAcceleration = new MmPerSecPerSec();
      maxAcceleration.NegativeEnabled = false;
      maxVelocity     = new MmPerSec();
      maxVelocity.NegativeEnabled     = false;

      name          = "EnterAxisName";
      // These defaults are entered in inches, so EnteredUnitString starts as "in" and the axis
      // displays in inches until the minimum limit is re-entered in mm.
      StepRatio     = "10000 step/in";
      LimitMin      = "0 in";
      LimitMax      = "10 in";
      Home          = "0 in";
      HomeOffset    = "0 in";

      HomeSearchVelocity = "1 in/min";
      MaxVelocity        = "10 in/min";
      // 1.67 in/s/s is stored as about 42.4 mm/s/s.
      MaxAcceleration    = "1.67 in/s/s";
    }
  }
  /// <summary>
  /// A named output with its on and off labels. The setters replace an empty string with a default,
  /// so those properties never read back as empty after assignment.
  /// </summary>
  [Serializable]
  public class Output {
    public Output() {
      OffLabel  = "";
      OnLabel   = "";
      Name      = "";
    }
    /// <summary>
    /// This copy assigns the fields directly and skips the empty-string defaults, so empty values
    /// carry over unchanged.
    /// </summary>
    public Output(Output another) {
      Id       = another.Id;
      name     = another.name;
      onLabel  = another.onLabel;
      offLabel = another.offLabel;
    }
    public string OffLabel {
      get {
        return offLabel;
      }
      set {
        offLabel = value;
        if (offLabel == "") {
          offLabel = "Off";
        }
      }
    }
    public string OnLabel {
      get {
        return onLabel;
      }
      set {
        onLabel = value;
        if (onLabel == "") {
          onLabel = "On";
        }
      }
    }
    public string Name {
      get {
        return name;
      }
      set {
        name = value;
        if (name == "") {
          name = "Enter Output Name";
        }
      }
    }
    public override string ToString() {
      return Name;
    }
    internal int Id;
    private string name;
    private string offLabel;
    private string onLabel;
  }
  /// <summary>
  /// Builds one status message, colour and optional set of menu actions from the machine state. The
  /// checks run in priority order and the first match wins, so moving a check changes which alert
  /// hides the others.
  /// </summary>
  public class Alerts {
    internal void determineTextAndColor() {
      if (Machine == null) {
        text  = "Please set machine property";
        color = System.Drawing.Color.White;
        menuItems = null;
        return;
      }
      if (!Machine.Enabled) {
        // Menu items are rebuilt only when the text changes. Calling this repeatedly in the same
        // state keeps the same item instances instead of creating duplicates.
        if (text != "Machine is not enabled") {
          text  = "Machine is not enabled";
          color = System.Drawing.Color.Red;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
            new System.Windows.Forms.ToolStripMenuItem("Enable machine", null,
              (sender, e) => { Machine.Enabled = true; }),
          };
        }
        return;
      }
      // Connection is checked before loader, firmware and SD state because those flags come from a
      // device that is not reachable.
      if (Machine.Alerts.ZenveDorHasNoPowerOrUsbCableIsNotConnected) {
        text      = "Please check zenveDor power and USB cable";
        color     = System.Drawing.Color.Pink;
        menuItems = null;
        return;
      }
      if (Machine.Alerts.LoaderIsActive) {
        text      = "Presently in loader mode";
        color     = System.Drawing.Color.LimeGreen;
        menuItems = null;
        return;
      }
      if (Machine.Alerts.FirmwareIsOutOfDate) {
        if (text != Machine.Status.firmwareIsOutOfDateText) {
          // Avoid creating more than one set of menu items with the same text,
          // or the menu code will get confused.
          text              = Machine.Status.firmwareIsOutOfDateText;
          color             = System.Drawing.Color.Pink;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
             new System.Windows.Forms.ToolStripMenuItem("Update Firmware", null, (sender, e) =>
               { Machine.Commands.UpdateFirmware.Update(); }),
             new System.Windows.Forms.ToolStripMenuItem("Accept Firmware As It Is", null, (sender, e) =>
               { Machine.Status.IsFirmwareAcceptable = true; }),
          };
        }
        return;
      }
      if (Machine.Alerts.SdCardIsNotInserted) {
        text = "Please insert SD card";
        color = System.Drawing.Color.Yellow;
        menuItems = null;
        return;
      }
      if (Machine.Alerts.SdCardIsNotValid) {
        if (text != "SD card is invalid") {
          text = "SD card is invalid";
          color = System.Drawing.Color.Pink;
          menuItems = new System.Windows.Forms.ToolStripMenuItem[] {
             new System.Windows.Forms.ToolStripMenuItem("Erase SD Card", null, (sender, e) =>
               { Machine.eraseSdCard(); }),
          };
        }
        return;
      }
      if (Machine.Alerts.MachineIsNotHomed) {
        text = "Machine is ready to be homed";
        color = System.Drawing.Color.PaleTurquoise;
        menuItems = null;
        return;
      }
      // Running, compiling and updating are reported only after every fault check has passed, so a
      // fault message takes priority over the progress of a running job.
      if (Machine.Commands.RunSdCard.IsRunning) {
        text = "Running part file";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      if (Machine.Commands.CompileToSdCard.IsRunning) {
        text = "Compiling part file";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      if (Machine.Commands.UpdateFirmware.IsRunning) {
        text = "Updating firmware";
        color = System.Drawing.Color.CornflowerBlue;
        menuItems = null;
        return;
      }
      text = "Machine is operational";
      color = System.Drawing.Color.PaleGreen;
      menuItems = null;
    }
    public Alerts(Machine setMachine) {
      Machine = setMachine;
    }
    internal string Text {
      get {
        return text;
      }
    }
    internal System.Drawing.Color Color {
      get {
        return color;
      }
    }
    internal System.Windows.Forms.ToolStripMenuItem[] MenuItems {
      get {
        return menuItems;
      }
    }
    public bool FirmwareIsOutOfDate {
      get {
        return ! Machine.Status.IsFirmwareAcceptable;
      }
    }
    public bool LoaderIsActive {
      get {
        return Machine.Status.IsLoaderMode;
      }
    }
    public bool ZenveDorHasNoPowerOrUsbCableIsNotConnected {
      get {
        return ! Machine.Status.IsConnected;
      }
    }
    /// <summary>
    /// The homing prompt appears only once jogging is possible. Otherwise an unhomed machine that
    /// cannot move would show as needing to be homed.
    /// </summary>
    public bool MachineIsNotHomed {
      get {
        return Machine.Commands.Jog.IsReadyOrRunning &&
          ! Machine.Status.IsHomed;
      }
    }
    public bool SdCardIsNotInserted {
      get {
        return Machine.Status.IsSdCardNotLatched;
      }
    }
    public bool SdCardIsNotValid {
      get {
        return Machine.Status.IsSdCardNotValid;
      }
    }
    private System.Drawing.Color color;
    private Machine              Machine;
    private System.Windows.Forms.ToolStripMenuItem[] menuItems;
    private string               text;
  }
  /// <summary>
  /// Base class for a value edited as text. Assigning FormattedString parses the text, and a
  /// subclass throws ArgumentOutOfRangeException on bad input. The getter returns the canonical
  /// text stored by the last successful parse.
  /// </summary>
  [Serializable]
  public abstract class Property {
    protected abstract void parse(string input);
    protected virtual void copyFrom(Property another) {
			formattedString = another.formattedString;
		}
    internal abstract Property copyProperty();
    internal virtual Property InnerProperty {
      get {
        return this;
      }
    }
    internal virtual bool NotUsed {
      get {
        return false;
      }
    }
    public virtual string FormattedString {
      get {
        return formattedString;
      }
      set {
        parse(value);
      }
    }
    protected string formattedString;
  }
  /// <summary>
  /// Wraps another property so that blank input means "not used". A non-blank value goes to the
  /// inner property, and its range error gets " or blank" added to the message.
  /// </summary>
  [Serializable]
  internal class OptionalProperty : Property {
    private Property innerProperty;
    private bool notUsed;
    protected override void parse(string input) {
      Match match = Regex.Match(input,
        @"^\s*$",
        RegexOptions.IgnoreCase);
      if (match.Success) {
        notUsed           = true;
        // The inner property keeps its previous value here. Only notUsed marks it as ignored.
        formattedString   = "";
      } else {
        try {
          innerProperty.FormattedString = input;
          notUsed = false;
        }
        catch (ArgumentOutOfRangeException e) {
          throw new ArgumentOutOfRangeException(e.Message + " or blank");
        }
      }
    }
    internal OptionalProperty(Property setInnerProperty) {
      innerProperty     = setInnerProperty;
      FormattedString   = "";
    }
    internal OptionalProperty(OptionalProperty another) {
      copyFrom(another);
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
			// The inner property is deep-copied so the copy and the source never share one mutable
			// value.
			innerProperty = ((OptionalProperty)another).innerProperty.copyProperty();
      notUsed       = ((OptionalProperty)another).notUsed;
		}
    internal override Property copyProperty() {
      return new OptionalProperty(this);
    }
    internal override Property InnerProperty {
      get {
        return innerProperty;
      }
    }
    internal override bool NotUsed {
      get {
        return notUsed || innerProperty.NotUsed;
      }
    }
    public override string FormattedString {
      get {
        if (notUsed) {
          return base.FormattedString;
        } else {
          return innerProperty.FormattedString;
        }
      }
    }
  }
  /// <summary>
  /// Wraps another property and shows "-" while disabled. Writes are ignored while disabled and go
  /// to the inner property only while enabled.
  /// </summary>
  [Serializable]
  internal class EnabledProperty : Property {
    private Property innerProperty;
    private bool enabled;
    protected override void parse(string input) {
      // We should never need to do this.
    }
    internal EnabledProperty(Property setInnerProperty) {
      innerProperty     = setInnerProperty;
      // Setting Enabled rather than the field also stores the "-" placeholder.
      Enabled           = false;
    }
    internal EnabledProperty(EnabledProperty another) {
      copyFrom(another);
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
			innerProperty = ((EnabledProperty)another).innerProperty.copyProperty();
      enabled       = ((EnabledProperty)another).enabled;
		}
    internal override Property copyProperty() {
      return new EnabledProperty(this);
    }
    public override string FormattedString {
      get {
        if (enabled) {
          return innerProperty.FormattedString;
        } else {
          return base.FormattedString;
        }
      }
      set {
        if (enabled) {
          innerProperty.FormattedString = value;
        }
      }
    }
    internal bool Enabled {
      get {
        return enabled;
      }
      set {
        enabled = value;
        if (! enabled) {
          formattedString = "-";
        }
      }
    }
    internal override Property InnerProperty {
      get {
        return innerProperty;
      }
    }
    internal override bool NotUsed {
      get {
        return ! enabled || innerProperty.NotUsed;
      }
    }
  }
  [Serializable]
  internal class IntProperty : Property {
    private int integer;
    /// <summary>
    /// Accepts an optional leading minus and digits only. A value outside the int range passes the
    /// regex but makes Int32.Parse throw OverflowException instead of ArgumentOutOfRangeException.
    /// </summary>
    protected override void parse(string input) {
      Match match = Regex.Match(input,
        @"^\s*([-]?\d+)\s*$",
        RegexOptions.IgnoreCase);
      if (! match.Success) {
        throw new ArgumentOutOfRangeException("Input", input, "Should be integer N");
      }
      string numberString = match.Groups[1].Captures[0].ToString();
      integer             = Int32.Parse(numberString);
      formattedString     = numberString;
    }
    internal IntProperty() {
      FormattedString = "0";
    }
    internal IntProperty(IntProperty another) {
      copyFrom(another);
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
			integer = ((IntProperty)another).integer;
		}
    internal override Property copyProperty() {
      return new IntProperty(this);
    }
    internal int Integer {
      get {
        return integer;
      }
      set {
        integer = value;
      }
    }
  }
  [Serializable]
  internal class OnOrOffProperty : Property {
    private bool onOrOff;
    /// <summary>
    /// The match ignores case, and the stored text is lowercased so "ON" is kept as "on".
    /// </summary>
    protected override void parse(string input) {
      Match match = Regex.Match(input,
        @"^\s*(on|off)\s*$",
        RegexOptions.IgnoreCase);
      if (! match.Success) {
        throw new ArgumentOutOfRangeException("Input", input, "Should be \"on\" or \"off\"");
      }
      string onOrOffString  = match.Groups[1].Captures[0].ToString().ToLower();
      onOrOff               = onOrOffString == "on";
      formattedString       = onOrOffString;
    }
    internal OnOrOffProperty() {
      FormattedString = "off";
    }
    internal OnOrOffProperty(OnOrOffProperty another) {
      copyFrom(another);
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
			onOrOff = ((OnOrOffProperty)another).onOrOff;
		}
    internal override Property copyProperty() {
      return new OnOrOffProperty(this);
    }
    internal bool OnOrOff {
      get {
        return onOrOff;
      }
      set {
        onOrOff = value;
      }
    }
  }
  /// <summary>
  /// A double stored in the unit given to the constructor, whose conversion factor is 1.0. Each
  /// extra conversion's factor multiplies an entered number into that unit; for example, "2 in"
  /// with factor 25.4 is stored as 50.8 mm.
  /// </summary>
  [Serializable]
  public abstract class DoubleWithUnitProperty : Property {
    public DoubleWithUnitProperty(string setUnitString) {
      negativeEnabled = true;
      unitString      = setUnitString;
      // The base unit is registered first, so the initial "0 unit" string parses in this
      // constructor before any subclass conversions exist.
      addConversion(new Conversion(unitString, 1.0));
      FormattedString = "0 " + unitString;
    }
    public DoubleWithUnitProperty(DoubleWithUnitProperty another) {
      copyFrom(another);
    }
    private string allUnitsString() {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      foreach (var conversion in conversions) {
        builder.Append(conversion.unitString);
        builder.Append("|");
      }
      // Removes the trailing "|". There is always at least the base conversion, so the builder is
      // never empty here.
      builder.Remove(builder.Length - 1, 1);
      return builder.ToString();
    }
    protected override void parse(string input) {
      // Unit strings go into the pattern unescaped, so their characters are read as regex syntax.
      // The alternation lists units in the order they were added. Group 1 is the signed number,
      // group 4 is the unit, and the sign is allowed only when NegativeEnabled is true.
      Match match = Regex.Match(input,
        @"^\s*(" + (negativeEnabled ? "[-]?" : "") + @"(\d+(\.\d+)?|\.\d+))\s*(" + allUnitsString() + @")\s*$",
        RegexOptions.IgnoreCase);
      if (! match.Success) {
        throw new ArgumentOutOfRangeException("Input", input, "Should be N " + allUnitsString());
      }
      string numberString   = match.Groups[1].Captures[0].ToString();
      // The unit is lowercased so it matches a registered unit string exactly in the
      // case-sensitive lookup that follows.
      enteredUnitString     = match.Groups[4].Captures[0].ToString().ToLower();
      quantity              = Double.Parse(numberString, System.Globalization.CultureInfo.InvariantCulture) * conversionFactorForUnitString(enteredUnitString);
      formattedString       = numberString + " " + enteredUnitString;
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
      // Conversions are rebuilt per copy so the two objects never share a list.
      conversions = new List<Conversion>();
      foreach (var conversion in ((DoubleWithUnitProperty)another).conversions) {
        conversions.Add(new Conversion(conversion));
      }
      negativeEnabled = ((DoubleWithUnitProperty)another).negativeEnabled;
      enteredUnitString = ((DoubleWithUnitProperty)another).enteredUnitString;
      quantity = ((DoubleWithUnitProperty)another).quantity;
      unitString = ((DoubleWithUnitProperty)another).unitString;
    }
    private List<Conversion> conversions = new List<Conversion>();
    internal void addConversion(Conversion conversion) {
      conversions.Add(conversion);
    }
    public Boolean NegativeEnabled {
      get {
        return negativeEnabled;
      }
      set {
        negativeEnabled = value;
      }
    }
    public string EnteredUnitString {
      get {
        return enteredUnitString;
      }
    }
    public static implicit operator double(DoubleWithUnitProperty property) {
      return property.Quantity;
    }
    public static implicit operator float(DoubleWithUnitProperty property) {
      return (float)(property.Quantity);
    }
    internal double conversionFactorForUnitString(string aUnitString) {
      foreach (var conversion in conversions) {
        if (conversion.unitString == aUnitString) {
          return conversion.factor;
        }
      }
      throw new ApplicationException(string.Format("cannot convert to {0}", aUnitString));
    }
    public double inEnteredUnits(double value) {
      return inUnits(value, EnteredUnitString);
    }
    public double inUnits(string aUnitString) {
      return inUnits(quantity, aUnitString);
    }
    public double inUnits(double value, string aUnitString) {
      // This is the inverse of parsing. For example, 50.8 mm in "in" is 50.8 / 25.4 = 2.
      return value / conversionFactorForUnitString(aUnitString);
    }
    public double Quantity {
      get {
        return quantity;
      }
      set {
        // No space is put before the unit; the number is written with a period, as parse reads it.
        FormattedString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F10}", value) + unitString;
      }
    }
    private string enteredUnitString;
    private bool negativeEnabled;
    private double quantity;
    private string unitString;
  }
  [Serializable]
  internal class Conversion {
    internal Conversion(string setUnitString, double setFactor) {
      unitString = setUnitString;
      factor = setFactor;
    }
    internal Conversion(Conversion another) {
      unitString = another.unitString;
      factor = another.factor;
    }
    internal static double in_to_mm(double inches) {
      return inches * 25.4;
    }
    internal string unitString;
    internal double factor;
  }
  [Serializable]
  public class Mm : DoubleWithUnitProperty {
    public Mm()
      : base("mm") {
      addConversion(new Conversion("in", 25.4));
    }
    public Mm(Mm another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new Mm(this);
    }
  }
  [Serializable]
  internal class MmPerSecPerSec : DoubleWithUnitProperty {
    public MmPerSecPerSec()
      : base("mm/s/s") {
      addConversion(new Conversion("in/s/s", 25.4));
    }
    public MmPerSecPerSec(MmPerSecPerSec another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new MmPerSecPerSec(this);
    }
  }
  [Serializable]
  public class MmPerSec : DoubleWithUnitProperty {
    public MmPerSec()
      : base("mm/s") {
      addConversion(new Conversion("in/s", 25.4));
      // For per-minute units the factor is per-second divided by 60. For example, 60 mm/min is 1
      // mm/s.
      addConversion(new Conversion("mm/min", 1.0/60));
      addConversion(new Conversion("in/min", 25.4/60));
    }
    public MmPerSec(MmPerSec another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new MmPerSec(this);
    }
  }
  [Serializable]
  internal class Seconds : DoubleWithUnitProperty {
    public Seconds()
      : base("s") {
      addConversion(new Conversion("min", 60.0));
      addConversion(new Conversion("ms", 0.001));
    }
    public Seconds(Seconds another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new Seconds(this);
    }
  }
  [Serializable]
  internal class StepPerMm : DoubleWithUnitProperty {
    public StepPerMm()
      : base("step/mm") {
      // Steps per inch divided by 25.4 gives steps per mm. For example, 10000 step/in is about
      // 393.7 step/mm.
      addConversion(new Conversion("step/in", 1/25.4));
      // This overrides the "0 step/mm" set by the base constructor.
      FormattedString = "10000 step/mm";
    }
    public StepPerMm(StepPerMm another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new StepPerMm(this);
    }
  }
  public class UpdateFirmware : Command {
    private FirmwareUpdater updater;
    public UpdateFirmware(Machine setMachine)
      : base(setMachine) {
    }
    public override bool IsReady {
      get {
        return machine.Status.IsConnected;
      }
    }
    public override bool IsRunning {
      get {
        // Running lasts from Update until the updater reports done. Before the first Update it is
        // false.
        return updater != null && ! updater.done;
      }
    }
    public void Update() {
      // Checks that the device is connected before the updater is started.
      machine.require(machine.Status.IsConnected);
      updater = new FirmwareUpdater(machine.Log, machine.zenveDor);
      updater.startUpdate();
    }
    public int PercentComplete {
      get {
        if (IsRunning) {
          return updater.percentComplete;
        } else {
          return 0;
        }
      }
    }
  }
}
