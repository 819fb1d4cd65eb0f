/*
 * Flashes controller firmware on a background thread. The thread enters loader mode if needed and
 * loads an embedded 8-bit bitmap. It walks the bitmap's pixel bytes in blocks of sixteen rows,
 * each block tagged with a row number. For tagged blocks in range it sends a prepare command, the
 * block as one data buffer and a burn command, then polls status until the loader acknowledges.
 * Other threads watch percentComplete and done; done is set however the run ends, and errors go to
 * the log.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;

namespace zenveDor {
    class FirmwareUpdater {
        Log log;
        ZenveDor zenveDor;
        Thread updateThread;
        /// <summary>
        /// Set in the finally block, so a caller polling it stops waiting even after an exception.
        /// </summary>
        internal volatile bool done;
        /// <summary>
        /// Written by the worker thread and read elsewhere; volatile makes each read see the latest
        /// value.
        /// </summary>
        internal volatile int percentComplete;

        void ValidateROMImage() {
        }

        internal FirmwareUpdater(Log setLog, ZenveDor setZenveDor) {
            log = setLog;
            zenveDor = setZenveDor;
        }

        internal void startUpdate() {
            // Each call starts a new thread and replaces the stored reference.
            updateThread = new Thread(updateFirmwareThreadStart);
            updateThread.Start();
        }

        bool WriteImage(Image image) {
            int col;
            int row;
            int rowByte;
            int dataByte;
            ushort rowNumber;

            var sendData = new byte[ZenveDor.DataBlockSize];
            // The resource image itself must already be 8 bits per pixel for the lock below.
            Bitmap pgmImage = (Bitmap)image;

            var bitmapMeasure = new Rectangle(0, 0, pgmImage.Width, pgmImage.Height);
            var bitmapData = pgmImage.LockBits(bitmapMeasure, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);
            var imagePtr = bitmapData.Scan0;
            // Each scan line takes Stride bytes, the width rounded up to a multiple of four.
            var length = bitmapData.Stride * pgmImage.Height;
            var bytes = new Byte[length];
            Marshal.Copy(imagePtr, bytes, 0, length);
            pgmImage.UnlockBits(bitmapData);

            rowByte = 0;
            ZenveDorCommand command = new ZenveDorCommand();
            // Each row uses Width + 2 bytes (skip 2, copy Width - 2, skip 2), so a tagged block
            // advances 16 × (Width + 2) bytes and copies 16 × (Width - 2) bytes into sendData,
            // which holds DataBlockSize bytes.
            while (rowByte <= (bytes.GetLength(0) - 576)) {
                // Example: rowByte 1152 in an 11520-byte image gives 10.
                percentComplete = (rowByte * 100) / (bytes.GetLength(0));
                // Big-endian, taken from the first two bytes of the block; for example 0xC0 then
                // 0x00 gives 49152.
                rowNumber = (ushort)(bytes[rowByte] * 256);
                rowNumber += bytes[rowByte + 1];
                // For a nonzero row number, the first rowByte += 2 of row 0 steps past the two
                // row-number bytes.
                if (rowNumber > 0) {
                    dataByte = 0;
                    for (row = 0; row < 16; row++) {
                        rowByte = rowByte + 2;
                        col = 2;
                        while (col < pgmImage.Width) {
                            sendData[dataByte] = bytes[rowByte];
                            rowByte++;
                            dataByte++;
                            col++;
                        }
                        rowByte = rowByte + 2;
                    }
                }
                else {
                    // A block without a row number is passed over whole.
                    rowByte += 16 * (pgmImage.Width + 2);
                }
                // Only blocks with a row number in this range are sent; others, including zero,
                // are passed over with nothing written to the device.
                if (rowNumber >= 49152 && rowNumber <= 65024) {
                    command.com = usbCommandEnum.USBPREPAREBURN;
                    // The row number travels in xAxis for both the prepare and the burn command,
                    // because the same command object is reused.
                    command.xAxis = rowNumber;
                    zenveDor.sendCommand(command);
                    zenveDor.sendDataBuffer(sendData);
                    command.com = usbCommandEnum.USBBURN;
                    zenveDor.sendCommand(command);
                    bool ok = false;
                    // Makes up to 100 status reads, each preceded by a 2 ms pause in readStatus,
                    // before failing the whole update with an exception.
                    for (int attempt = 0; !ok && attempt < 100; attempt++) {
                        zenveDor.readStatus();
                        ok = (zenveDor.loaderStatus.ack == AckEnum.ACKBURNT);
                    }
                    if (!ok)
                        throw new ApplicationException("failure to acknowledge firmware update");
                }
            }
            return true;
        }

        void updateFirmwareThreadStart() {
            try {
                // The burn loop needs loader status, and readStatus parses loader status whenever
                // the mode is not Firmware.
                if (zenveDor.IsFirmwareMode)
                    zenveDor.enterLoaderMode();
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Machine.Resources.888645052.bmp");
                var image = Image.FromStream(stream);
                WriteImage(image);
                image.Dispose();
                stream.Close();
                // Reconnecting reopens the device, passes through loader mode and ends in firmware
                // mode.
                zenveDor.close();
                zenveDor.connect();
            }
            catch (Exception e) {
                log.add(e);
            }
            finally {
                done = true;
            }
        }
    }
}
