/*
 * Each test here drives a machine that the Connected base has already enabled against the
 * in-process controller, so each test inherits a live firmware connection. Most tests act through
 * Machine, then check either its log text or the status the controller reports back. Some tests
 * instead wait on the machine's own timer to refresh that status. Others call
 * refreshStatusAndRaiseEvent themselves so that the next assertion sees a fresh status block.
 */
using System.Threading;
using Xunit;
using zenveDor;

public class ConnectionTests : Connected
{
  [Fact]
  public void EnablingConnectsThroughTheLoaderIntoFirmware()
  {
    Assert.True(machine.Status.IsOperational);
    // The controller's loader status carries serial number 20070, so this entry shows that the
    // loader layout was read before USBRUNMODE switched to firmware.
    Assert.True(logged("serial number 20070"));
    Assert.True(logged("USBRUNMODE"));
    // 2000 is the version the controller reports while ZENVEDOR_FIRMWARE_VERSION is unset and
    // nothing has been burned.
    Assert.Equal(2000, machine.zenveDor.firmwareStatus.firmwareVersion);
    Assert.NotEqual("Machine is not enabled", machine.Alerts.Text);
  }

  [Fact]
  public void AJogMovesWhileHeldAndPauseHoldsIt()
  {
    int start = steps(1);
    machine.Commands.Jog.Start(new[] { 0, 100000 }, 2000);
    waitUntil(() => steps(1) > start + 100);
    Assert.True(machine.Status.IsMoveInProgress);
    machine.pause();
    waitUntil(() => machine.Status.IsPaused);
    int paused = steps(1);
    // The controller moves nothing while paused, so the position read after this sleep and a fresh
    // status must equal the position taken at the pause.
    Thread.Sleep(300);
    machine.refreshStatusAndRaiseEvent();
    Assert.Equal(paused, steps(1));
    machine.resume();
    waitUntil(() => steps(1) > paused + 100);
    machine.Commands.Jog.Stop();
    waitForStandstill();
    int stopped = steps(1);
    Thread.Sleep(300);
    machine.refreshStatusAndRaiseEvent();
    Assert.Equal(stopped, steps(1));
  }

  [Fact]
  public void AnOutputFlipsTheControllersBit()
  {
    machine.outIo(1, 1);
    waitUntil(() => (machine.zenveDor.firmwareStatus.outio & 1) == 1);
    machine.outIo(1, 0);
    waitUntil(() => (machine.zenveDor.firmwareStatus.outio & 1) == 0);
  }

  [Fact]
  public void FeedRateOverrideIsClampedAndMappedOntoTheControllersRange()
  {
    // The override is clamped to 25..100 and then mapped linearly onto 0..249. For example, 50
    // gives (50 - 25) / (100 - 25) * 249 = 83, as the third USBSETOVERRIDE line expects.
    machine.FRO = 10;
    Assert.Equal(25, machine.FRO);
    Assert.True(logged("USBSETOVERRIDE 0 0 0 0 0 0 vel 0 "));
    machine.FRO = 150;
    Assert.Equal(100, machine.FRO);
    Assert.True(logged("USBSETOVERRIDE 0 0 0 0 0 0 vel 249 "));
    machine.FRO = 50;
    Assert.True(logged("feedRateOverride 50 commanded 50"));
    Assert.True(logged("USBSETOVERRIDE 0 0 0 0 0 0 vel 83 "));
  }

  [Fact]
  public void SimulateDisengagesTheDrives()
  {
    machine.Disengaged = true;
    Assert.True(logged("USBSIMMODE 1 0 0 0 0 0"));
    machine.Disengaged = false;
    Assert.True(logged("USBSIMMODE 0 0 0 0 0 0"));
  }

  [Fact]
  public void AFailedConnectionAlertsAndPowerOnReconnectsByItself()
  {
    // With the failure switched on, the fresh connect cannot reach firmware, so the status stays
    // disconnected and the alert points at power and cable.
    machine.SimulateFirmwareFailure = true;
    machine.disconnect();
    machine.connect();
    machine.refreshStatusAndRaiseEvent();
    Assert.False(machine.Status.IsConnected);
    Assert.Equal("Please check zenveDor power and USB cable", machine.Alerts.Text);
    machine.SimulateFirmwareFailure = false;
    // No explicit connect follows: the machine is expected to reconnect on its own once power-on
    // is simulated.
    machine.simulatePowerOn();
    waitUntil(() => machine.Status.IsOperational);
  }

  [Fact]
  public void TheStatusBlockIsDecodedFieldByField()
  {
    var command = new ZenveDorCommand(usbCommandEnum.USBSETCOORDSXYZABC);
    // The values test sign and byte order. -123456 and -1 are negative, 0x12345678 has four
    // distinct bytes, and 32768 needs more than 16 bits. loc 63 sets all six bits, so every axis
    // is overwritten.
    command.axes = new[] { -123456, 7, 0x12345678, 0, -1, 32768 };
    command.loc = 63;
    machine.zenveDor.sendCommand(command);
    machine.zenveDor.readStatus();
    Assert.Equal(command.axes, machine.zenveDor.firmwareStatus.axes);
    Assert.Equal(command.sequenceNumber, machine.zenveDor.firmwareStatus.sequenceNumber);
    Assert.Equal(AckEnum.ACKOK, machine.zenveDor.firmwareStatus.ack);
    // In firmware layout the controller writes its millisecond clock right after the six axes, and
    // that clock is positive once any time has passed.
    Assert.True(machine.zenveDor.firmwareStatus.synch > 0);
    // Only the power bit may be set: a pause, a running move or an unlatched card would each add
    // their own bit.
    Assert.Equal(StatusEnum.STATPOWEREDON, machine.zenveDor.firmwareStatus.stat);
  }

  [Fact]
  public void TheAlertsReportTheFirstFaultInTheirOrder()
  {
    machine.zeroSdCard();
    machine.IsHomeMonitored = true;
    waitUntil(() => machine.Status.IsSdCardNotValid);
    Assert.Equal("SD card is invalid", machine.Alerts.Text);
    machine.eraseSdCard();
    waitUntil(() => machine.Status.IsSdCardValid);
    Assert.Equal("Machine is ready to be homed", machine.Alerts.Text);
    // Setting IsHomed directly skips a homing move, so the next refresh is enough to reach the
    // operational alert.
    machine.Status.IsHomed = true;
    machine.refreshStatusAndRaiseEvent();
    Assert.Equal("Machine is operational", machine.Alerts.Text);
    machine.disconnect();
    // Connecting only to the loader leaves the controller in loader layout, which the alerts
    // report ahead of anything else while enabled.
    machine.connectOnlyToLoader();
    machine.refreshStatusAndRaiseEvent();
    Assert.Equal("Presently in loader mode", machine.Alerts.Text);
    machine.Enabled = false;
    Assert.Equal("Machine is not enabled", machine.Alerts.Text);
  }
}
