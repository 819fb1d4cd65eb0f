using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using zenveDor;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test with a machine enabled on the device stand-in, which is one controller for the whole
/// test process; the machine's own timer refreshes its status while the test waits.
/// </summary>
public abstract class Connected : IDisposable
{
  protected Machine machine = new Machine(new MachineDefinition());

  protected Connected()
  {
    machine.Enabled = true;
  }

  public void Dispose()
  {
    machine.Enabled = false;
    machine.disconnect();
  }

  protected void waitUntil(Func<bool> condition)
  {
    DateTime timeout = DateTime.Now.AddSeconds(20);
    while (!condition()) {
      Assert.True(DateTime.Now < timeout, "timed out\n" + string.Join("\n", machine.Log.from(System.Math.Max(0, machine.Log.NextSerialNumber - 40)).Select(e => e.ToString())));
      Application.DoEvents();
      Thread.Sleep(10);
    }
  }

  protected int steps(int axisId)
  {
    return machine.zenveDor.firmwareStatus.axes[axisId];
  }

  /// <summary>
  /// Waits until a fresh status says the machine stands still.
  /// </summary>
  protected void waitForStandstill()
  {
    Thread.Sleep(150);
    machine.refreshStatusAndRaiseEvent();
    waitUntil(() => !machine.Status.IsMoveInProgress);
  }

  protected bool logged(string text)
  {
    return Array.Exists(machine.Log.from(0), entry => entry.ToString().Contains(text));
  }
}
