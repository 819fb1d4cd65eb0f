/*
 * Holds typed settings that are edited as text. Assigning FormattedString runs the subclass's
 * parse, which matches the input against a regular expression, stores the typed value and a
 * normalized text, and throws ArgumentOutOfRangeException on bad input. copyProperty makes an
 * independent copy through a copy constructor calling copyFrom, each override copying its base
 * first. OptionalProperty and EnabledProperty wrap another property so it can be left blank or
 * switched off, and DoubleWithUnitProperty keeps a quantity in its first unit whatever unit was
 * typed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace zenveDor {
  [Serializable]
  public abstract class Property {
    protected abstract void parse(string input);
    /// <summary>
    /// Subclass overrides call this first, then copy their own fields from another cast to their
    /// own type; a mismatched type throws InvalidCastException.
    /// </summary>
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
    /// <summary>
    /// The setter never assigns formattedString itself; the parse methods check the match before
    /// storing anything, so rejected input leaves the previous text and value.
    /// </summary>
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
  [Serializable]
  internal class OptionalProperty : Property {
    private Property innerProperty;
    private bool notUsed;
    /// <summary>
    /// Blank or whitespace-only input marks the property unused with empty text and leaves the
    /// inner property untouched; anything else goes to the inner property.
    /// </summary>
    protected override void parse(string input) {
      Match match = Regex.Match(input,
        @"^\s*$",
        RegexOptions.IgnoreCase);
      if (match.Success) {
        notUsed           = true;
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
			// The inner property is copied through copyProperty, so the copy does not share it
			// with the original.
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
    /// <summary>
    /// Only the getter is overridden; assignments still go through the base setter and so through
    /// parse above.
    /// </summary>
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
  [Serializable]
  internal class EnabledProperty : Property {
    private Property innerProperty;
    private bool enabled;
    protected override void parse(string input) {
      // We should never need to do this.
    }
    internal EnabledProperty(Property setInnerProperty) {
      innerProperty     = setInnerProperty;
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
      // While disabled, assigned text is dropped without error; while enabled, it goes to the
      // inner property and this property's own text is not touched.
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
        // Disabling replaces the shown text with "-"; enabling leaves it, but the getter then
        // returns the inner property's text.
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
    protected override void parse(string input) {
      // Accepts an optional leading minus and digits amid spaces; a plus sign or decimal point is
      // rejected. Digits too large for an int pass the pattern but make Int32.Parse throw
      // OverflowException. "007" stores 7 and shows "007".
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
      // Changes only the number; FormattedString keeps the text from the last parse, and OnOrOff
      // behaves the same way.
      set {
        integer = value;
      }
    }
  }
  [Serializable]
  internal class OnOrOffProperty : Property {
    private bool onOrOff;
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
  [Serializable]
  public abstract class DoubleWithUnitProperty : Property {
    /// <summary>
    /// The unit given here is registered with factor 1 and is the unit Quantity is kept in; the
    /// initial "0" is parsed before subclasses add other units.
    /// </summary>
    public DoubleWithUnitProperty(string setUnitString) {
      negativeEnabled = true;
      unitString      = setUnitString;
      addConversion(new Conversion(unitString, 1.0));
      FormattedString = "0 " + unitString;
    }
    public DoubleWithUnitProperty(DoubleWithUnitProperty another) {
      copyFrom(another);
    }
    private string allUnitsString() {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      // Joins the unit names with bars into a regex alternation, such as "s|min|ms"; at least one
      // unit is registered, so a trailing bar exists to remove.
      foreach (var conversion in conversions) {
        builder.Append(conversion.unitString);
        builder.Append("|");
      }
      builder.Remove(builder.Length - 1, 1);
      return builder.ToString();
    }
    protected override void parse(string input) {
      Match match = Regex.Match(input,
        @"^\s*(" + (negativeEnabled ? "[-]?" : "") + @"(\d+(\.\d+)?|\.\d+))\s*(" + allUnitsString() + @")\s*$",
        RegexOptions.IgnoreCase);
      if (! match.Success) {
        throw new ArgumentOutOfRangeException("Input", input, "Should be N " + allUnitsString());
      }
      string numberString   = match.Groups[1].Captures[0].ToString();
      // The unit is lower-cased before the exact-match factor lookup, so "IN" finds the registered
      // "in".
      enteredUnitString     = match.Groups[4].Captures[0].ToString().ToLower();
      // Read with invariant culture, so a period is the decimal separator. For MmPerSec, "120
      // mm/min" gives 120 × 1/60 = 2 in mm/s, with text "120 mm/min".
      quantity              = Double.Parse(numberString, System.Globalization.CultureInfo.InvariantCulture) * conversionFactorForUnitString(enteredUnitString);
      formattedString       = numberString + " " + enteredUnitString;
    }
    protected override void copyFrom(Property another) {
      base.copyFrom(another);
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
    /// <summary>
    /// Returns the factor of the first conversion with exactly this name; an unknown name throws
    /// ApplicationException.
    /// </summary>
    internal double conversionFactorForUnitString(string aUnitString) {
      foreach (var conversion in conversions) {
        if (conversion.unitString == aUnitString) {
          return conversion.factor;
        }
      }
      throw new ApplicationException(string.Format("cannot convert to {0}", aUnitString));
    }
    /// <summary>
    /// Converts a value in the stored unit back to the unit last entered, e.g. for an Mm entered in
    /// inches it divides millimeters by Machine.MillimetersPerInch.
    /// </summary>
    public double inEnteredUnits(double value) {
      return inUnits(value, EnteredUnitString);
    }
    public double inUnits(string aUnitString) {
      return inUnits(quantity, aUnitString);
    }
    public double inUnits(double value, string aUnitString) {
      return value / conversionFactorForUnitString(aUnitString);
    }
    public double Quantity {
      get {
        return quantity;
      }
      // Setting goes through parse, so the entered unit becomes the base unit and a negative value
      // is rejected while NegativeEnabled is false; 2 becomes "2.0000000000mm".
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
    /// <summary>
    /// factor is how many of the first unit make one of this unit, so parse multiplies by it and
    /// inUnits divides by it.
    /// </summary>
    internal Conversion(string setUnitString, double setFactor) {
      unitString = setUnitString;
      factor = setFactor;
    }
    internal Conversion(Conversion another) {
      unitString = another.unitString;
      factor = another.factor;
    }
    internal static double in_to_mm(double inches) {
      return inches * Machine.MillimetersPerInch;
    }
    internal string unitString;
    internal double factor;
  }
  [Serializable]
  public class Mm : DoubleWithUnitProperty {
    public Mm()
      : base("mm") {
      addConversion(new Conversion("in", Machine.MillimetersPerInch));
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
      addConversion(new Conversion("in/s/s", Machine.MillimetersPerInch));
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
      addConversion(new Conversion("in/s", Machine.MillimetersPerInch));
      // The per-minute units divide by 60: 60 mm/min is 1 mm/s.
      addConversion(new Conversion("mm/min", 1.0/60));
      addConversion(new Conversion("in/min", Machine.MillimetersPerInch/60));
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
      // A count per inch divided by millimeters per inch gives a count per millimeter.
      addConversion(new Conversion("step/in", 1/Machine.MillimetersPerInch));
      // Parsed after the base constructor's "0 step/mm", so the default is 10000.
      FormattedString = "10000 step/mm";
    }
    public StepPerMm(StepPerMm another)
      : base(another) {
    }
    internal override Property copyProperty() {
      return new StepPerMm(this);
    }
  }
}
