namespace zenveDor {
	using zenveDor.SdCard;
	/// <summary>
	/// The controller's SD card: its state for MachineStatus, and its 512-byte blocks, which go on and
	/// come off the card through the data endpoint.
	/// </summary>
	internal class SdCardDevice {
		Machine machine;
		SdCardDeviceEnum state;
		internal SdCardDevice(Machine setMachine) {
			machine = setMachine;
		}
		bool IsLatched {
			get { return (machine.zenveDor.firmwareStatus.stat & StatusEnum.STATSDCARDNOTLATCHED) == 0; }
		}
		internal SdCardDeviceEnum State {
			get { return state; }
		}
		internal void erase() {
			writeHeader(new PartFile(machine).asBuffer());
			byte[] fileEnd = new byte[ZenveDor.DataBlockSize];
			fileEnd[0] = (byte)sdCommandEnum.SDFILEEND;
			writeBlock(machine.zenveDor, PartFile.blocksReservedForHeader, fileEnd);
		}
		internal void latch() {
			if (!IsLatched) {
				state = SdCardDeviceEnum.NotInserted;
				machine.zenveDor.sendSimpleCommand(usbCommandEnum.USBSDCARDLATCH);
			}
		}
		/// <summary>
		/// A card newly latched, or newly written, is read once: it is valid where its header reads.
		/// </summary>
		internal void validate() {
			if (!IsLatched) {
				state = SdCardDeviceEnum.NotInserted;
			} else if (state == SdCardDeviceEnum.NotInserted || state == SdCardDeviceEnum.ValidationNeeded) {
				Buffer header = new PartFile(machine).headerBufferWithZeros();
				for (int block = 0; block < PartFile.blocksReservedForHeader; block++) {
					ZenveDorCommand command = new ZenveDorCommand(usbCommandEnum.USBREADSDBLOCK);
					command.xAxis = block;
					machine.zenveDor.sendCommand(command);
					byte[] data = new byte[ZenveDor.DataBlockSize];
					machine.zenveDor.dataEndpoint.read(data);
					data.CopyTo(header.ByteArray, block * ZenveDor.DataBlockSize);
				}
				try {
					new PartFile(machine).fromBuffer(header);
					state = SdCardDeviceEnum.Valid;
				}
				catch (System.Exception) {
					state = SdCardDeviceEnum.Invalid;
				}
			}
		}
		internal void writeHeader(Buffer header) {
			for (int block = 0; block < PartFile.blocksReservedForHeader; block++) {
				byte[] data = new byte[ZenveDor.DataBlockSize];
				System.Array.Copy(header.ByteArray, block * ZenveDor.DataBlockSize, data, 0, data.Length);
				writeBlock(machine.zenveDor, block, data);
			}
			state = SdCardDeviceEnum.ValidationNeeded;
		}
		internal void writeZerosInHeaderBlocks() {
			writeHeader(new PartFile(machine).headerBufferWithZeros());
		}
		/// <summary>
		/// A block goes on the card the way a firmware row is burned: prepare, data, save.
		/// </summary>
		internal static void writeBlock(ZenveDor zenveDor, int blockNumber, byte[] block) {
			ZenveDorCommand command = new ZenveDorCommand(usbCommandEnum.USBPREPARESAVEBLOCK);
			command.xAxis = blockNumber;
			zenveDor.sendCommand(command);
			zenveDor.sendDataBuffer(block);
			command.com = usbCommandEnum.USBSAVEBLOCK;
			zenveDor.sendCommand(command);
		}
	}
}
