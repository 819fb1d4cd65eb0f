/*
 * Holds a machine's axes and outputs with display settings, and derives the machine-wide velocity
 * and acceleration limits from the axes. The default constructor fills in three axes, one spindle
 * output and four decimals; the private copy constructor deep-copies axes and outputs for
 * copySaveableItem.
 */
using System;
using System.Collections.Generic;

namespace zenveDor
{
  [Serializable()]
  public class MachineDefinition : SaveableItem
  {
    private Axis[] axes;
    private int displayNumberOfDecimalPlaces;
    private Output[] outputBits;

    private string precisionFormatString;

    private void setDefaults()
    {
      Axis[]  defaultAxes = {
        new Axis("X"),
        new Axis("Y"),
        new Axis("Z"),
      };
      // This goes through the Axes setter, so the defaults are validated; the limits are then set
      // afterwards on the same objects.
      this.Axes = defaultAxes;

      defaultAxes[1].LimitMax = "5 in";
      defaultAxes[2].LimitMin = "-6 in";
      defaultAxes[2].LimitMax = "0 in";

      DisplayNumberOfDecimalPlaces = 4;


      Output[] defaultOutputs = {
        new Output()
      };
      Outputs = defaultOutputs;

      defaultOutputs[0].Name     = "Spindle";
      defaultOutputs[0].OffLabel = "Spindle Off";
      defaultOutputs[0].OnLabel  = "Spindle On";
    }

    private static void validateAxisDefinitions(Axis[] value)
    {
      // Rejects an axis count outside the machine's bounds and any repeated name, e.g. X, X, Z
      // throws on the second X.
      if (value.Length < Machine.MinNumberOfAxes  ||  
            value.Length > Machine.MaxNumberOfAxes) {
        throw new ArgumentOutOfRangeException("Number Of Axes",
                                              value.Length,
                                              String.Format("Number of axes must be between {0} and {1}",
                                              Machine.MinNumberOfAxes, Machine.MaxNumberOfAxes));
      }
      Dictionary<string, bool> axisNamesMap = new Dictionary<string, bool>();
      foreach (Axis axis in value) {
        if (axisNamesMap.ContainsKey(axis.AxisName)) {
          throw new ArgumentOutOfRangeException("AxisName",
                                                axis.AxisName,
                                                "AxisName must be unique");
        }
        axisNamesMap.Add(axis.AxisName, true);
      }
      return;
    }

    public MachineDefinition()
    {
      setDefaults();
    }

    private MachineDefinition(MachineDefinition another)
    {
      this.name             = another.name;
      // Axes and outputs are copied element by element, so the copy shares no Axis or Output
      // object with the original.
      axes                 = new Axis[another.axes.Length];
      for (int i = 0; i < axes.Length; i++) {
        axes[i]            = new Axis(another.axes[i]);
      }
      this.displayNumberOfDecimalPlaces = another.displayNumberOfDecimalPlaces;
      outputBits            = new Output[another.outputBits.Length];
      for (int i = 0; i < outputBits.Length; i++) {
        outputBits[i] = new Output(another.outputBits[i]);
      }
      this.precisionFormatString = another.precisionFormatString;
    }

    internal override SaveableItem copySaveableItem()
    {
      return new MachineDefinition(this);
    }

    internal int AccelerationParameter
    {
      get {
        // Equals 32 times the max acceleration divided by the max velocity: 200 and 50 give 32 /
        // 0.25 = 128.
        return (int) (32.0 / (MaxVelocityInMmPerSec / MaxAccelerationInMmPerSecPerSec));
      }
    }

    public Axis[] Axes
    {
      get { return axes; }
      set {
        // Validation runs before assignment, so a rejected array leaves the old axes in place.
        validateAxisDefinitions(value);
        axes = value;
      }
    }

    internal int DisplayNumberOfDecimalPlaces
    {
      get
      {
        return displayNumberOfDecimalPlaces;
      }
      set
      {
        displayNumberOfDecimalPlaces = value;
        // A value of 4 gives "{0:F4} {1}", so 1.23456 with unit mm shows as 1.2346 mm.
        precisionFormatString = "{0:F" + displayNumberOfDecimalPlaces + "} {1}";
      }
    }

    internal double MaxAccelerationInMmPerSecPerSec
    {
      get {
        // Largest acceleration over all axes, or 0 when there are none; MaxVelocityInMmPerSec
        // works the same way.
        double maxDefinedAcceleration = 0;
        for (int i = 0; i < Axes.Length; i++) {
          maxDefinedAcceleration = Math.Max(maxDefinedAcceleration,
              Axes[i].maxAcceleration.Quantity);
        }
        return maxDefinedAcceleration;
      }
    }

    internal double MaxVelocityInMmPerSec {
      get {
        double maxDefinedVelocity = 0;
        for (int i = 0; i < Axes.Length; i++) {
          maxDefinedVelocity    = Math.Max(maxDefinedVelocity,
                                           Axes[i].maxVelocity.Quantity);
        }
        return maxDefinedVelocity;
      }
    }

    internal string PrecisionFormatString
    {
      get {
        return precisionFormatString;
      }
    }

    public Output[] Outputs
    {
      get {
        return outputBits;
      }
      set {
        outputBits  = value;
        // Each output's Id is reset to its array position.
        for(int i   = 0; i < outputBits.Length; i++) {
          outputBits[i].Id = i;
        }
      }
    }

  }
}
