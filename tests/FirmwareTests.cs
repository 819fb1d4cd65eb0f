/*
 * These tests cover the firmware path: a full update that burns an image through the loader and
 * reconnects, an image walk that must not hang, and an outdated version that the user can accept.
 * The update test controls the reported version through ZENVEDOR_FIRMWARE_VERSION. The controller
 * reports that value until a burn happens and 2000 afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using Xunit;
using zenveDor;

public class FirmwareTests : Connected
{
  [Fact]
  public void AnUpdateBurnsTheImageThroughTheLoaderAndReconnects()
  {
    // The variable is reset in finally, so later tests in the same process see 2000 again.
    Environment.SetEnvironmentVariable("ZENVEDOR_FIRMWARE_VERSION", "1900");
    try {
      machine.disconnect();
      waitUntil(() => machine.Status.IsConnected);
      Assert.Equal(machine.Status.firmwareIsOutOfDateText, machine.Alerts.Text);
      machine.Commands.UpdateFirmware.Update();
      waitUntil(() => machine.Status.IsLoaderMode);
      waitUntil(() => !machine.Commands.UpdateFirmware.IsRunning);
      Assert.False(logged("failure to acknowledge"));
      waitUntil(() => machine.Status.IsOperational);
      Assert.Equal(2000, machine.zenveDor.firmwareStatus.firmwareVersion);
    }
    finally {
      Environment.SetEnvironmentVariable("ZENVEDOR_FIRMWARE_VERSION", null);
    }
  }

  [Fact]
  public void ImageBlocksWithoutARowNumberArePassedOver()
  {
    var image = new Bitmap(34, 32, PixelFormat.Format8bppIndexed);
    var updater = new FirmwareUpdater(machine.Log, machine.zenveDor);
    // WriteImage runs on a background thread joined with a 10 s limit. A hang then fails the test
    // and does not keep the process alive.
    var write = new Thread(() => typeof(FirmwareUpdater).GetMethod("WriteImage", BindingFlags.NonPublic | BindingFlags.Instance)
      .Invoke(updater, new object[] { image }));
    write.IsBackground = true;
    write.Start();
    Assert.True(write.Join(10000));
  }

  [Fact]
  public void AnOlderFirmwareIsOutOfDateUntilItIsAccepted()
  {
    machine.zenveDor.firmwareStatus.firmwareVersion = 1999;
    machine.Status.determineFirmwareIsAcceptable();
    machine.Alerts.determineTextAndColor();
    Assert.False(machine.Status.IsOperational);
    Assert.Equal("Firmware version 1999 is out of date, 2000 is expected", machine.Alerts.Text);
    Assert.Equal("Update Firmware", machine.Alerts.MenuItems[0].Text);
    // The second alert menu item accepts the older firmware, which makes the machine operational
    // without an update.
    machine.Alerts.MenuItems[1].PerformClick();
    Assert.True(machine.Status.IsOperational);
  }
}
