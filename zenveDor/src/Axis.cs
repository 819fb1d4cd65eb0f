/*
 * Holds the definition of one machine axis: a name, a step ratio, travel limits, home, home
 * offset, and home search, maximum velocity and acceleration. Each value is an object that carries
 * its unit and is exposed as a formatted string. Setting a property therefore parses text such as
 * "10 in" into the quantity. setDefaults gives a new axis inch-based values, and the copy
 * constructor builds new quantity objects from another axis. The entered unit and its conversions
 * come from the lower limit.
 */
using System;

namespace zenveDor {
  [Serializable]
  public class Axis {
    public Axis() {
      setDefaults();
    }
    /// <summary>
    /// Does not call setDefaults: each field is built from the other axis's field instead.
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
    /// <summary>
    /// The unit the lower limit was entered in stands for the whole axis.
    /// </summary>
    internal string EnteredUnitString {
      get {
        return limits.Min.EnteredUnitString;
      }
    }
    internal double inEnteredUnits(double value) {
      return limits.Min.inEnteredUnits(value);
    }
    /// <summary>
    /// The product of velocity and step ratio as doubles. When these are mm/s and step/mm, the
    /// result is steps per second.
    /// </summary>
    internal double MaxVelocityInStepsPerSecond {
      get {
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
    /// <summary>
    /// Field initialisers run before any constructor body, so these objects already exist when
    /// setDefaults assigns their strings.
    /// </summary>
    private Mm        home                = new Mm();
    private Mm        homeOffset          = new Mm();
    private MmPerSec  homeSearchVelocity  = new MmPerSec();
    /// <summary>
    /// These two have no initialiser. They are created only in setDefaults or the copy constructor.
    /// </summary>
    internal MmPerSecPerSec maxAcceleration;
    internal MmPerSec maxVelocity;
    private string    name;
    private Extent    limits                = new Extent();
    private StepPerMm stepPerMm             = new StepPerMm();
    private void setDefaults() {
      // Must come before MaxVelocity and MaxAcceleration are set below, since those setters write
      // into these objects.
      maxAcceleration = new MmPerSecPerSec();
      // Velocity and acceleration are kept non-negative, unlike the limits and home values.
      maxAcceleration.NegativeEnabled = false;
      maxVelocity     = new MmPerSec();
      maxVelocity.NegativeEnabled     = false;

      name          = "EnterAxisName";
      // 10000 step/in is about 393.70 steps per mm.
      StepRatio     = "10000 step/in";
      LimitMin      = "0 in";
      LimitMax      = "10 in";
      Home          = "0 in";
      HomeOffset    = "0 in";

      HomeSearchVelocity = "1 in/min";
      MaxVelocity        = "10 in/min";
      MaxAcceleration    = "1.67 in/s/s";
    }
  }
}
