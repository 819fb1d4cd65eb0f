// Stand-in for UsbLibrary.Functions, the native USB wrapper of the zenveDor motion controller, which
// can't be had here. It plays one controller per process: it takes the 64-byte command blocks on
// endpoint 3, answers status reads on endpoint 2 in the loader or the firmware layout, keeps the SD
// card's 512-byte blocks and the burned firmware rows that pass on endpoint 1, and moves its six axes
// with real time between calls. ZENVEDOR_FIRMWARE_VERSION names the firmware version it reports
// until a firmware update has been burned (2000 when unset).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UsbLibrary {
  public static class Functions {
    // Command codes, status bits and acks, as usbCommandEnum, StatusEnum and AckEnum hold them.
    const byte PREPAREBURN = 0x01, BURN = 0x02, RUNMODE = 0x04, BOOTMODE = 0x06, RUNFILE = 0x0E,
      SDCARDLATCH = 0x16, LINEARMOVE = 0x65, RELATIVEMOVE = 0x6A, READSDBLOCK = 0x82,
      PREPARESAVEBLOCK = 0x87, SAVEBLOCK = 0x88, CONTINUE = 0x97, PAUSE = 0x98, SETCOORDS = 0xA0,
      OUTPUT = 0xAF, ESTOP = 0xC8, FINISHMOVE = 0xC9;
    const int SDCARDNOTLATCHED = 0x01, PAUSED = 0x08, FILERUNNING = 0x10, MOVEINPROGRESS = 0x40, POWEREDON = 0x80;
    const byte ACKOK = 0x01, ACKBURNWAITING = 0x19, ACKBURNT = 0x1B, SDVELOCITYMOVE = 0x69;
    const int BlockSize = 512, RecordSize = 13, DefaultFirmwareVersion = 2000;
    const uint SerialNumber = 20070;

    class Motion {
      internal byte code;
      internal int[] values;
      internal int velocity;
      internal double[] target;
      internal long address;
    }

    static readonly object controller = new object();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static readonly HashSet<long> openHandles = new HashSet<long>();
    static readonly double[] axes = new double[6];
    static readonly Queue<Motion> queued = new Queue<Motion>();
    static readonly Dictionary<int, byte[]> card = new Dictionary<int, byte[]>();
    static readonly Dictionary<int, byte[]> rom = new Dictionary<int, byte[]>();
    static long lastTick, lastHandle;
    static string lastError = "";
    static bool firmwareMode, burned, paused, latched;
    static byte ack = ACKOK, outio;
    static uint sequenceNumber;
    static Motion current;
    static byte[] received = new byte[BlockSize];
    static int blockToRead, blockToSave, rowToBurn;

    public static void usb_init() {
    }

    public static IntPtr usb_open(IntPtr device) {
      lock (controller) {
        openHandles.Add(++lastHandle);
        return new IntPtr(lastHandle);
      }
    }

    public static int usb_release_interface(IntPtr handle, int interfaceNumber) {
      return 0;
    }

    public static int usb_close(IntPtr handle) {
      lock (controller) {
        return openHandles.Remove(handle.ToInt64()) ? 0 : -1;
      }
    }

    public static string usb_strerror() {
      lock (controller) {
        return lastError;
      }
    }

    /// <summary>
    /// The timeout argument is ignored and every write finishes at once; a libusb-0.1
    /// usb_bulk_write instead gives up with a negative code when no transfer completes within
    /// timeout milliseconds.
    /// </summary>
    public static int usb_bulk_write(IntPtr handle, int endpoint, byte[] bytes, int timeout) {
      lock (controller) {
        if (!isOpen(handle))
          return -1;
        advance();
        if (endpoint == 3)
          execute(bytes);
        else if (endpoint == 1)
          received = (byte[])bytes.Clone();
        else
          return fail("no OUT endpoint " + endpoint);
        return bytes.Length;
      }
    }

    public static int usb_bulk_read(IntPtr handle, int endpoint, byte[] bytes, int timeout) {
      lock (controller) {
        if (!isOpen(handle))
          return -1;
        advance();
        Array.Clear(bytes, 0, bytes.Length);
        if (endpoint == 2 + 128)
          writeStatus(bytes);
        else if (endpoint == 1 + 128 && card.ContainsKey(blockToRead))
          Array.Copy(card[blockToRead], bytes, Math.Min(BlockSize, bytes.Length));
        else if (endpoint != 1 + 128)
          return fail("no IN endpoint " + endpoint);
        return bytes.Length;
      }
    }

    static bool isOpen(IntPtr handle) {
      if (openHandles.Contains(handle.ToInt64()))
        return true;
      fail("the device handle is not open");
      return false;
    }

    static int fail(string message) {
      lastError = message;
      return -1;
    }

    static int get32(byte[] bytes, int index) {
      return (bytes[index] << 24) | (bytes[index + 1] << 16) | (bytes[index + 2] << 8) | bytes[index + 3];
    }

    static void put(byte[] bytes, ref int index, long value, int size) {
      for (int i = size - 1; i >= 0; i--)
        bytes[index++] = (byte)(value >> (8 * i));
    }

    // The command block: code, synch, six axes, velocity, loc and sequence number, big-endian.
    static void execute(byte[] command) {
      byte code = command[0];
      int[] values = new int[6];
      for (int i = 0; i < 6; i++)
        values[i] = get32(command, 5 + 4 * i);
      int velocity = get32(command, 29);
      int loc = (command[33] << 8) | command[34];
      sequenceNumber = (uint)get32(command, 35);
      ack = ACKOK;
      switch (code) {
        case BOOTMODE:
          firmwareMode = false;
          stop();
          break;
        case RUNMODE:
          firmwareMode = true;
          break;
        case PREPAREBURN:
          rowToBurn = values[0];
          ack = ACKBURNWAITING;
          break;
        case BURN:
          rom[rowToBurn] = received;
          burned = true;
          ack = ACKBURNT;
          break;
        case SDCARDLATCH:
          latched = true;
          break;
        case LINEARMOVE:
        case RELATIVEMOVE:
        case RUNFILE:
          queued.Enqueue(new Motion { code = code, values = values, velocity = velocity });
          if (current == null)
            startNextMotion();
          break;
        case FINISHMOVE:
        case ESTOP:
          stop();
          break;
        case PAUSE:
          paused = true;
          break;
        case CONTINUE:
          paused = false;
          break;
        case SETCOORDS:
          for (int i = 0; i < 6; i++)
            if ((loc & (1 << i)) != 0)
              axes[i] = values[i];
          break;
        case OUTPUT:
          outio = (byte)((outio & ~values[0]) | (values[1] & values[0]));
          break;
        case READSDBLOCK:
          blockToRead = values[0];
          break;
        case PREPARESAVEBLOCK:
          blockToSave = values[0];
          break;
        case SAVEBLOCK:
          card[blockToSave] = received;
          break;
      }
    }

    static void stop() {
      queued.Clear();
      current = null;
    }

    static void startNextMotion() {
      current = queued.Count > 0 ? queued.Dequeue() : null;
      if (current == null)
        return;
      current.target = new double[6];
      for (int i = 0; i < 6; i++)
        current.target[i] = current.code == RELATIVEMOVE ? axes[i] + current.values[i] : current.values[i];
      current.address = (long)current.values[0] * BlockSize;
    }

    static byte cardByte(long address) {
      byte[] block;
      return card.TryGetValue((int)(address / BlockSize), out block) ? block[address % BlockSize] : (byte)0;
    }

    // Moves the axes for the milliseconds passed since the last call: a move at its velocity in
    // steps a second, a card file one record a millisecond. Nothing moves while paused.
    static void advance() {
      long now = clock.ElapsedMilliseconds;
      long milliseconds = now - lastTick;
      lastTick = now;
      while (!paused && milliseconds > 0 && current != null) {
        if (current.code == RUNFILE) {
          if (cardByte(current.address) != SDVELOCITYMOVE) {
            startNextMotion();
            continue;
          }
          for (int i = 0; i < 6; i++)
            axes[i] += (short)((cardByte(current.address + 1 + 2 * i) << 8) | cardByte(current.address + 2 + 2 * i));
          current.address += RecordSize;
          milliseconds--;
          continue;
        }
        double reach = current.velocity * milliseconds / 1000.0;
        double longest = 0;
        for (int i = 0; i < 6; i++)
          longest = Math.Max(longest, Math.Abs(current.target[i] - axes[i]));
        if (current.velocity <= 0) {
          startNextMotion();
        } else if (longest <= reach) {
          Array.Copy(current.target, axes, 6);
          milliseconds -= (long)(longest * 1000 / current.velocity);
          startNextMotion();
        } else {
          for (int i = 0; i < 6; i++)
            axes[i] += Math.Max(-reach, Math.Min(reach, current.target[i] - axes[i]));
          milliseconds = 0;
        }
      }
    }

    static int firmwareVersion() {
      string setting = Environment.GetEnvironmentVariable("ZENVEDOR_FIRMWARE_VERSION");
      return burned || string.IsNullOrEmpty(setting) ? DefaultFirmwareVersion : int.Parse(setting);
    }

    // The status block in the layout that ZenveDor.updateFirmwareStatus or readLoaderStatus reads.
    static void writeStatus(byte[] bytes) {
      int index = 0;
      if (!firmwareMode) {
        put(bytes, ref index, SerialNumber, 4);
        index += 4 * 6 + 2;
        put(bytes, ref index, ack, 1);
        return;
      }
      int stat = POWEREDON | (latched ? 0 : SDCARDNOTLATCHED) | (paused ? PAUSED : 0)
        | (current != null ? MOVEINPROGRESS : 0) | (current != null && current.code == RUNFILE ? FILERUNNING : 0);
      for (int i = 0; i < 6; i++)
        put(bytes, ref index, (long)Math.Round(axes[i]), 4);
      put(bytes, ref index, lastTick, 4);
      put(bytes, ref index, outio, 1);
      put(bytes, ref index, 0, 1);
      put(bytes, ref index, ack, 1);
      put(bytes, ref index, stat, 2);
      put(bytes, ref index, 0, 2);
      put(bytes, ref index, sequenceNumber, 4);
      index += 2 * 6;
      put(bytes, ref index, firmwareVersion(), 2);
    }
  }
}
