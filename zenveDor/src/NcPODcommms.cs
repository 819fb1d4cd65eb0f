/*
 * Carries the records exchanged with the controller and the USB layer that moves them as raw
 * buffers. UsbDevice owns one library handle: open initializes the library on that instance's
 * first open and throws if no handle comes back, and close releases interface 0 and closes the
 * device, clearing the handle either way. UsbEndpoint objects made by endpoint share that handle,
 * so open has to come first. ChangeArray and ExtentChangeArray hold values with a dirty flag that
 * starts set, is raised by any differing write and is cleared only by callers.
 */
using System;
using System.Linq;

namespace zenveDor {
  class ZenveDorLoaderStatus {
    internal uint hardwareSerialNumber;
    internal uint firmwareLoaderInstallationDate;
    internal uint firmwareLoaderVersion;
    internal AckEnum ack;
  }
  class ZenveDorFirmwareStatus {
    internal uint synch;
    internal byte outio;
    internal byte inio;
    internal StatusEnum stat;
    internal AckEnum ack;
    internal ushort range;
    internal uint sequenceNumber;
    internal ushort firmwareVersion;
    /// <summary>
    /// Both arrays start with one slot per axis, ZenveDor.NumberOfAxes entries each.
    /// </summary>
    internal int[] axes = new int[ZenveDor.NumberOfAxes];
    internal int[] fractionalSteps = new int[ZenveDor.NumberOfAxes];
    /// <summary>
    /// inio is shown bit-inverted: an inio of 0xFE prints as 1, since ~0xFE cut to a byte is 0x01.
    /// The first two fields are fixed text.
    /// </summary>
    public override string ToString() {
      return string.Format("{0} {1} {2} out {3:X} in {4:X} firmware {5}",
        "updateTime?",
        "majorStatus?",
        stat, outio, (byte)(~inio), firmwareVersion);
    }
  }
  class ZenveDorCommand {
    internal usbCommandEnum com;
    internal uint synch;
    internal int velocity;
    internal ushort loc;
    internal uint sequenceNumber;
    internal int[] axes = new int[ZenveDor.NumberOfAxes];
    internal ZenveDorCommand() {
    }
    internal ZenveDorCommand(usbCommandEnum setCom) {
      com = setCom;
    }
    internal int xAxis {
      get {
        return axes[0];
      }
      set {
        axes[0] = value;
      }
    }
    internal int yAxis {
      get {
        return axes[1];
      }
      set {
        axes[1] = value;
      }
    }
  }
  class UsbDevice {
    internal void checkSimulatedFailure() {
      if (SimulateFailure) {
        throw new ApplicationException("Simulated device failure");
      }
    }
    internal void close() {
      Log.add("UsbDevice.close");
      if (handle != IntPtr.Zero) {
        // The nested finally blocks still try usb_close if releasing throws and still clear the
        // handle if closing throws, so IsOpen is false afterwards either way.
        try {
          UsbLibrary.Functions.usb_release_interface(handle, 0);
        }
        finally {
          try {
            UsbLibrary.Functions.usb_close(handle);
          }
          finally {
            handle = IntPtr.Zero;
          }
        }
      }
    }
    internal UsbEndpoint endpoint(int endpointNumber, int bufferSize) {
      return new UsbEndpoint(this, endpointNumber, bufferSize);
    }
    internal bool IsOpen {
      get {
        return handle != IntPtr.Zero;
      }
    }
    internal void open() {
      if (IsOpen) {
        throw new ApplicationException("UsbDevice.open already open");
      }
      if (! has_usb_init_been_called) {
        Log.add("usb_init");
        UsbLibrary.Functions.usb_init();
        has_usb_init_been_called = true;
      }
      Log.add("usb_open");
      System.DateTime start = System.DateTime.Now;
      handle = UsbLibrary.Functions.usb_open(IntPtr.Zero);
      Log.add(string.Format("usb_open: {0} {1}", IsOpen, (System.DateTime.Now - start).ToString()));
      if (! IsOpen) {
        throw new ApplicationException("Cannot open zenveDor");
      }
    }
    /// <summary>
    /// While set, every endpoint read or write throws before reaching the library, because
    /// readOrWrite checks it first; each change is logged.
    /// </summary>
    internal bool SimulateFailure {
      get {
        return simulateFailure;
      }
      set {
        simulateFailure = value;
        Log.add(string.Format("UsbDevice.SimulateFailure {0}", simulateFailure));
      }
    }
    internal IntPtr handle = IntPtr.Zero;
    internal Log Log;
    private bool has_usb_init_been_called = false;
    private bool simulateFailure = false;
  }
  class UsbEndpoint {
    internal UsbEndpoint(UsbDevice setDevice, int setEndpointNumber, int setBufferSize) {
      device = setDevice;
      endpointNumber = setEndpointNumber;
      bufferSize = setBufferSize;
    }
    internal int BufferSize {
      get {
        return bufferSize;
      }
    }
    internal void read(byte[] byteArray) {
      readOrWrite(true, byteArray);
    }
    internal void write(byte[] byteArray) {
      readOrWrite(false, byteArray);
    }
    /// <summary>
    /// Checks run in order: simulated failure, then exact buffer length, then the transfer, so a
    /// wrongly sized buffer is never sent.
    /// </summary>
    private void readOrWrite(bool isRead, byte[] byteArray) {
      device.checkSimulatedFailure();
      if (byteArray.Length != bufferSize) {
        throw new ArgumentOutOfRangeException("byteArray", byteArray.Length, string.Format("UsbDevice: buffer size must be {0}", BufferSize));
      }
      int bytesRead;
      if (isRead) {
        // Adding 128 sets bit 7, the USB device-to-host direction bit, so endpoint 1 is read from
        // address 0x81 while writes use 0x01.
        bytesRead = UsbLibrary.Functions.usb_bulk_read(device.handle, endpointNumber + 128, byteArray, readTimeoutInMilliseconds);
      } else {
        bytesRead = UsbLibrary.Functions.usb_bulk_write(device.handle, endpointNumber, byteArray, writeTimeoutInMilliseconds);
      }
      // Any count other than the full buffer, short or negative, becomes an
      // InvalidOperationException carrying the library's last error text.
      if (bytesRead != byteArray.Length) {
        string messageFromLibrary = UsbLibrary.Functions.usb_strerror();
        throw new InvalidOperationException(string.Format("USB Library: {0} endpoint {1} bytes {2}: {3}",
          (isRead ? "usb_bulk_read" : "usb_bulk_write"),
          endpointNumber, bytesRead, messageFromLibrary));
      }
    }
    private UsbDevice device;
    private int endpointNumber;
    private int bufferSize;
    private const int readTimeoutInMilliseconds = 300;
    private const int writeTimeoutInMilliseconds = 300;
  }
  class ChangeArray {
    /// <summary>
    /// The flag starts true, so the first check reports a change before any value has been written.
    /// </summary>
    internal ChangeArray(int length) {
      values = new double[length];
    }
    internal double this[int index] {
      get {
        return values[index];
      }
      set {
        // Writing an equal value leaves the flag as it is; writing NaN always raises it, since NaN
        // compares unequal to everything.
        if (value != values[index]) {
          changed = true;
        }
        values[index] = value;
      }
    }
    internal bool Changed {
      get {
        return changed;
      }
      set {
        changed = value;
      }
    }
    private double[] values;
    private bool changed = true;
  }
  class ExtentChangeArray {
    internal ExtentChangeArray(int length) {
      // Every slot is preset to a 0..0 extent so a slot read before any write is not null and the
      // setter has bounds to compare against.
      values = new ExtentAsDoubles[length];
      for (int i = 0; i < values.Length; i++) {
        values[i] = new ExtentAsDoubles(0.0, 0.0);
      }
    }
    internal ExtentAsDoubles this[int index] {
      get {
        return values[index];
      }
      set {
        // Compares by Min and Max, so storing a different object with the same bounds does not
        // raise the flag.
        if (value.Min != values[index].Min || value.Max != values[index].Max) {
          changed = true;
        }
        values[index] = value;
      }
    }
    internal bool Changed {
      get {
        return changed;
      }
      set {
        changed = value;
      }
    }
    private ExtentAsDoubles[] values;
    private bool changed = true;
  }
}
