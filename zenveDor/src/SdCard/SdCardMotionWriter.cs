namespace zenveDor.SdCard {
	/// <summary>
	/// Writes a compiled part's motion onto the card, one record a 1 ms tick: SDVELOCITYMOVE and a
	/// big-endian 16-bit register for each of the six axes. The records run on across 512-byte blocks
	/// from the first block after the header; SDFILEEND ends the file.
	/// </summary>
	internal class SdCardMotionWriter {
		Buffer block = new Buffer(ZenveDor.DataBlockSize);
		int blockNumber = PartFile.blocksReservedForHeader;
		internal uint synch;
		ZenveDor zenveDor;
		internal SdCardMotionWriter(ZenveDor setZenveDor) {
			zenveDor = setZenveDor;
		}
		void add(byte value) {
			block.add(value);
			if (block.Full)
				writeBlock();
		}
		internal void addVelocityCommand(short[] velRegs) {
			add((byte)sdCommandEnum.SDVELOCITYMOVE);
			foreach (int i in ZenveDor.AxisIds) {
				short velReg = i < velRegs.Length ? velRegs[i] : (short)0;
				add((byte)(velReg >> 8));
				add((byte)velReg);
			}
			synch++;
		}
		internal void addZeroVelocityCommand() {
			addVelocityCommand(new short[0]);
		}
		internal void close() {
			add((byte)sdCommandEnum.SDFILEEND);
			if (!block.Empty)
				writeBlock();
		}
		void writeBlock() {
			SdCardDevice.writeBlock(zenveDor, blockNumber++, block.ByteArray);
			block = new Buffer(ZenveDor.DataBlockSize);
		}
	}
}
