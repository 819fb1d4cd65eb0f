/*
 * Drives the controller over USB through three endpoints: fixed-size big-endian command packets go
 * out on one, bulk data on another, and status packets come back on the third. The object tracks
 * whether the device is disconnected, in loader mode or in firmware mode, and readStatus parses
 * the status packet into firmwareStatus or loaderStatus according to that mode. connect opens the
 * device, enters loader mode and then firmware mode. A failure in either step closes the device
 * before the exception propagates. Every command is stamped with the next sequence number.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;

namespace zenveDor {
    internal class ZenveDor {
        /// <summary>
        /// Sent in xAxis by setIndependentAcceleration during enterFirmwareMode, so it must be set
        /// before connecting to apply at that point.
        /// </summary>
        internal int accelerationParameter;
        UsbEndpoint commandEndpoint;
        /// <summary>
        /// Incremented before each send, so the first command carries 1; in the default unchecked
        /// context it wraps to 0 after uint.MaxValue.
        /// </summary>
        uint commandSequenceNumber;
        internal UsbEndpoint dataEndpoint;
        internal UsbDevice device;
        internal ZenveDorFirmwareStatus firmwareStatus;
        Image image;
        internal ZenveDorLoaderStatus loaderStatus;
        Log log;
        ZenveDorModeEnum mode;
        /// <summary>
        /// Entry i controls bit 1 &lt;&lt; i of the output byte that the status packet reports.
        /// </summary>
        internal OutputState[] outputStates;
        /// <summary>
        /// Reused for every status read; the parsers copy each value out, so the buffer can be
        /// overwritten next time.
        /// </summary>
        ReversedBuffer statusBuffer;
        internal UsbEndpoint statusEndpoint;
        internal const int ControlBlockSize = 64;
        internal const int DataBlockSize = 512;
        internal const int NumberOfAxes = 6;
        internal const int NumberOfOutputBits = 8;

        /// <summary>
        /// Yields 0 to NumberOfAxes - 1 lazily; because it is a non-generic IEnumerable, foreach
        /// (int i ...) unboxes each value.
        /// </summary>
        internal static System.Collections.IEnumerable AxisIds {
            get { for (int i = 0; i < NumberOfAxes; i++) yield return i; }
        }

        internal ZenveDor(Machine machine) {
            log = machine.Log;
            device = new UsbDevice();
            device.Log = log;
            // sendDataBuffer writes to the data endpoint, readStatus reads from the status
            // endpoint, and sendCommand writes to the command endpoint; the status buffer takes
            // the status endpoint's size so that one read fills it.
            dataEndpoint = device.endpoint(1, DataBlockSize);
            statusEndpoint = device.endpoint(2, ControlBlockSize);
            commandEndpoint = device.endpoint(3, ControlBlockSize);
            statusBuffer = new ReversedBuffer(statusEndpoint.BufferSize);
            commandSequenceNumber = 0;
            mode = ZenveDorModeEnum.Disconnected;
            firmwareStatus = new ZenveDorFirmwareStatus();
            loaderStatus = new ZenveDorLoaderStatus();
            outputStates = new OutputState[NumberOfOutputBits];
            for (int i = 0; i < NumberOfOutputBits; i++)
                outputStates[i] = new OutputState(this, i);
        }

        internal void setIndependentAcceleration() {
            ZenveDorCommand command = new ZenveDorCommand(usbCommandEnum.USBSETINDEPENDENTACCEL);
            command.xAxis = accelerationParameter;
            sendCommand(command);
        }

        /// <summary>
        /// Big-endian loader layout: serial number in bytes 0-3, installation value in 4-7 and
        /// version in 8-11, then four 32-bit words and two bytes are skipped, leaving ack at byte
        /// 30.
        /// </summary>
        void readLoaderStatus() {
            statusEndpoint.read(statusBuffer.ByteArray);
            statusBuffer.resetStream();
            loaderStatus.hardwareSerialNumber = statusBuffer.getUInt32();
            loaderStatus.firmwareLoaderInstallationDate = statusBuffer.getUInt32();
            loaderStatus.firmwareLoaderVersion = statusBuffer.getUInt32();
            statusBuffer.getUInt32(); statusBuffer.getUInt32(); statusBuffer.getUInt32(); statusBuffer.getUInt32();
            statusBuffer.getByte(); statusBuffer.getByte();
            loaderStatus.ack = (AckEnum)statusBuffer.getByte();
        }

        /// <summary>
        /// Big-endian firmware layout: six 32-bit positions (0-23), synch (24-27), output byte
        /// (28), input byte (29), ack (30), stat (31-32), range (33-34), sequence number (35-38),
        /// six 16-bit fractional steps (39-50) and version (51-52), 53 bytes in all.
        /// </summary>
        void updateFirmwareStatus() {
            statusEndpoint.read(statusBuffer.ByteArray);
            statusBuffer.resetStream();
            foreach (int i in AxisIds)
                firmwareStatus.axes[i] = statusBuffer.getInt32();
            firmwareStatus.synch = statusBuffer.getUInt32();
            firmwareStatus.outio = statusBuffer.getByte();
            firmwareStatus.inio = statusBuffer.getByte();
            firmwareStatus.ack = (AckEnum)statusBuffer.getByte();
            firmwareStatus.stat = (StatusEnum)statusBuffer.getUInt16();
            firmwareStatus.range = statusBuffer.getUInt16();
            firmwareStatus.sequenceNumber = statusBuffer.getUInt32();
            foreach (int i in AxisIds)
                firmwareStatus.fractionalSteps[i] = statusBuffer.getInt16();
            firmwareStatus.firmwareVersion = statusBuffer.getUInt16();
        }

        internal void close() {
            device.close();
            mode = ZenveDorModeEnum.Disconnected;
        }

        /// <summary>
        /// If either stage throws, the device is closed and the mode reset to Disconnected before
        /// the exception is rethrown.
        /// </summary>
        internal void connect() {
            try {
                connectOnlyToLoader();
                enterFirmwareMode();
            }
            catch (Exception e) {
                close();
                throw e;
            }
        }

        internal void connectOnlyToLoader() {
            try {
                device.open();
                enterLoaderMode();
            }
            catch (Exception e) {
                close();
                throw e;
            }
        }

        /// <summary>
        /// The mode is set first so the final readStatus parses a firmware packet. The order is run
        /// mode, a 20 ms pause, the acceleration setting, the SD card latch, a 100 ms pause, then
        /// one status read.
        /// </summary>
        internal void enterFirmwareMode() {
            mode = ZenveDorModeEnum.Firmware;
            // Test hook that is passed to the device before any firmware command is sent.
            if (SimulateFirmwareFailure)
                device.SimulateFailure = true;
            sendSimpleCommand(usbCommandEnum.USBRUNMODE);
            sleep(20);
            setIndependentAcceleration();
            sendSimpleCommand(usbCommandEnum.USBSDCARDLATCH);
            sleep(100);
            readStatus();
        }

        /// <summary>
        /// The mode is set before sending so the readStatus after the 250 ms pause parses loader
        /// status, which supplies the serial number that is logged.
        /// </summary>
        internal void enterLoaderMode() {
            mode = ZenveDorModeEnum.Loader;
            sendSimpleCommand(usbCommandEnum.USBBOOTMODE);
            sleep(250);
            readStatus();
            log.add(string.Format("serial number {0}", loaderStatus.hardwareSerialNumber));
        }

        internal Image Image {
            get { return image; }
            set { image = value; }
        }

        internal bool IsDeviceOpen {
            get { return device.IsOpen; }
        }

        internal bool IsFirmwareMode {
            get { return mode == ZenveDorModeEnum.Firmware; }
        }

        internal bool IsLoaderMode {
            get { return mode == ZenveDorModeEnum.Loader; }
        }

        /// <summary>
        /// Example: id 3 gives 8; because of the ushort cast, ids of 16 or more give 0.
        /// </summary>
        internal static ushort maskForAxisId(int id) {
            return (ushort)(1 << id);
        }

        /// <summary>
        /// Both branches pause 2 ms before reading. Only the mode decides which layout is parsed,
        /// and Disconnected is treated like loader mode.
        /// </summary>
        internal void readStatus() {
            if (IsFirmwareMode) {
                sleepNoLog(2);
                updateFirmwareStatus();
            } else {
                sleepNoLog(2);
                readLoaderStatus();
            }
        }

        /// <summary>
        /// Packs, big-endian and in order, the command byte, synch, each axis as a 32-bit int,
        /// velocity, loc and the sequence number, with each width taken from the add overload that
        /// matches the field's type.
        /// </summary>
        internal void sendCommand(ZenveDorCommand command) {
            commandSequenceNumber++;
            command.sequenceNumber = commandSequenceNumber;
            // A fresh buffer per command keeps every byte after the last field at zero.
            var buffer = new ReversedBuffer(commandEndpoint.BufferSize);
            buffer.add((byte)command.com);
            buffer.add(command.synch);
            foreach (int axis in command.axes)
                buffer.add(axis);
            buffer.add(command.velocity);
            buffer.add(command.loc);
            buffer.add(command.sequenceNumber);
            commandEndpoint.write(buffer.ByteArray);
            // Prepare and burn commands are not logged; WriteImage sends one pair for every block
            // it accepts.
            if ((command.com != usbCommandEnum.USBPREPAREBURN) && (command.com != usbCommandEnum.USBBURN))
                log.add(string.Format("{0} {1} {2} {3} {4} {5} {6} vel {7} loc {8} seq {9}",
                            command.com, command.axes[0], command.axes[1], command.axes[2],
                            command.axes[3], command.axes[4], command.axes[5],
                            command.velocity, command.loc, command.sequenceNumber));

        }

        internal void sendDataBuffer(byte[] buffer) {
            dataEndpoint.write(buffer);
        }

        internal void sendSimpleCommand(usbCommandEnum commandCode) {
            var command = new ZenveDorCommand(commandCode);
            sendCommand(command);
        }

        /// <summary>
        /// Sends the same command as Jog.ZeroCoordinates but without the readiness check and
        /// without setting the axes; loc 63 selects all six axes.
        /// </summary>
        internal void setPositionsToZero() {
            var command = new ZenveDorCommand(usbCommandEnum.USBSETCOORDSXYZABC);
            command.loc = 63;
            sendCommand(command);
        }

        /// <summary>
        /// Selects one axis, so axisId 2 sends loc 4.
        /// </summary>
        internal void setPositionToZero(int axisId) {
            var command = new ZenveDorCommand(usbCommandEnum.USBSETCOORDSXYZABC);
            command.loc = maskForAxisId(axisId);
            sendCommand(command);
        }

        bool simulateFirmwareFailure;
        internal bool SimulateFirmwareFailure {
            get {
                return simulateFirmwareFailure;
            }
            set {
                simulateFirmwareFailure = value;
            }
        }

        /// <summary>
        /// Logs the pause and then sleeps; readStatus calls sleepNoLog instead, so repeated polling
        /// such as the burn loop stays out of the log.
        /// </summary>
        internal void sleep(int milliseconds) {
            log.add(string.Format("Sleep {0}", milliseconds));
            Thread.Sleep(milliseconds);
        }
        
        internal void sleepNoLog(int milliseconds) {
            Thread.Sleep(milliseconds);
        }
    }
}
