using System;
using System.Threading;

namespace zenveDor
{
  /// <summary>
  /// A named list of steps, which Machine.runMacro runs in order on the macro thread.
  /// </summary>
  [Serializable]
  public class Macro : SaveableItem
  {
    private MacroStep[] steps = new MacroStep[0];

    public Macro()
    {
    }

    private Macro(Macro another)
    {
      this.name = another.name;
      steps = Array.ConvertAll(another.steps, step => new MacroStep(step));
    }

    internal override SaveableItem copySaveableItem()
    {
      return new Macro(this);
    }

    public MacroStep[] Steps
    {
      get { return steps; }
      set { steps = value; }
    }

    /// <summary>
    /// An error ends the macro and is logged, since nothing else on its thread would see it.
    /// </summary>
    internal void run(Machine machine)
    {
      try {
        foreach (MacroStep step in steps)
          step.run(machine);
      }
      catch (Exception e) {
        machine.Log.add(e);
      }
    }
  }

  /// <summary>
  /// One step of a macro: a move to or by the given distances of the axes X, Y, Z, A, B and C (the
  /// command layout's axes 0 to 5; a blank one stays), or a delay of the given time.
  /// </summary>
  [Serializable]
  public class MacroStep
  {
    private MacroActionEnum action;
    private OptionalProperty[] distances = new OptionalProperty[ZenveDor.NumberOfAxes];
    private Seconds time = new Seconds();

    public MacroStep()
    {
      for (int i = 0; i < distances.Length; i++)
        distances[i] = new OptionalProperty(new Mm());
    }

    internal MacroStep(MacroStep another)
    {
      action = another.action;
      distances = Array.ConvertAll(another.distances, distance => new OptionalProperty(distance));
      time = new Seconds(another.time);
    }

    public MacroActionEnum Action
    {
      get { return action; }
      set { action = value; }
    }

    public string X { get { return distances[0].FormattedString; } set { distances[0].FormattedString = value; } }
    public string Y { get { return distances[1].FormattedString; } set { distances[1].FormattedString = value; } }
    public string Z { get { return distances[2].FormattedString; } set { distances[2].FormattedString = value; } }
    public string A { get { return distances[3].FormattedString; } set { distances[3].FormattedString = value; } }
    public string B { get { return distances[4].FormattedString; } set { distances[4].FormattedString = value; } }
    public string C { get { return distances[5].FormattedString; } set { distances[5].FormattedString = value; } }

    public string Time
    {
      get { return time.FormattedString; }
      set { time.FormattedString = value; }
    }

    public override string ToString()
    {
      return action.ToString();
    }

    /// <summary>
    /// A move goes at the jog speed that JogButton works out, the slowest of the axes it moves, and
    /// waits until the machine reports it done.
    /// </summary>
    internal void run(Machine machine)
    {
      if (action == MacroActionEnum.Delay) {
        Thread.Sleep((int)(time.Quantity * 1000));
        return;
      }
      bool absolute = action == MacroActionEnum.AbsoluteMove;
      ZenveDorCommand command = new ZenveDorCommand(absolute ?
        usbCommandEnum.USBLINEARPOSITIONMOVEXYZABC : usbCommandEnum.USBRELATIVELINEARPOSITIONMOVEXYZABC);
      double velocity = double.MaxValue;
      foreach (AxisState axis in machine.Axes) {
        OptionalProperty distance = distances[axis.Id];
        if (distance.NotUsed) {
          command.axes[axis.Id] = absolute ? axis.CurrentSteps : 0;
        } else {
          double steps = ((DoubleWithUnitProperty)distance.InnerProperty).Quantity * (double)axis.Definition.StepPerMm;
          command.axes[axis.Id] = (int)steps;
          velocity = Math.Min(velocity, axis.Definition.MaxVelocityInStepsPerSecond * machine.JogVelocityFraction);
        }
      }
      if (velocity == double.MaxValue)
        return;
      command.velocity = (int)velocity;
      machine.zenveDor.sendCommand(command);
      machine.waitForMoveDone();
    }
  }
}
