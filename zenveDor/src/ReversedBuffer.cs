/*
 * Provides fixed-size byte buffers for device packets. Buffer reads and writes 8-, 16-, 24- and
 * 32-bit integers little-endian, either at an explicit index or at a stream pointer that moves
 * forward by the value's width. ReversedBuffer overrides only the byte-order primitives to make
 * all of them big-endian. Unsigned and stream methods pass through the virtual signed getters and
 * through put2Bytes, put3Bytes and put4Bytes, so the subclass changes the order everywhere. Reads
 * sign-extend by treating the most significant byte as sbyte.
 */
using System;
using System.Text;

namespace zenveDor {
    internal class Buffer {
        protected byte[] byteArray;
        protected int streamPointer;

        internal Buffer(int length) {
            byteArray = new byte[length];
            for (var i = 0; i < Length; i++)
                byteArray[i] = 0;
            streamPointer = 0;
        }

        /// <summary>
        /// Stores the low eight bits of each char from index 0 without moving the stream pointer. A
        /// longer string than the buffer throws IndexOutOfRangeException, and a shorter one leaves
        /// the later bytes as they were.
        /// </summary>
        internal void fromString(string input) {
            var chars = input.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
                byteArray[i] = (byte)chars[i];
        }

        /// <summary>
        /// Converts every byte to a char, including trailing zeros, so the result is always Length
        /// characters long.
        /// </summary>
        internal string asString() {
            var result = new StringBuilder();
            for (var i = 0; i < Length; i++)
                result.Append((char)byteArray[i]);
            return result.ToString();
        }

        internal byte[] ByteArray {
            get { return byteArray; }
        }

        internal int Length {
            get { return byteArray.Length; }
        }

        /// <summary>
        /// Reflects the stream pointer, not the contents. A write or read past the end throws
        /// before the pointer moves, so the pointer never passes Length, and Full means the stream
        /// ended exactly at the last byte.
        /// </summary>
        internal bool Full {
            get { return streamPointer == Length; }
        }

        internal bool Empty {
            get { return streamPointer == 0; }
        }

        internal void resetStream() {
            streamPointer = 0;
        }

        /// <summary>
        /// The stream add overloads write at the pointer and then advance it by 1, 2, 3 or 4 bytes,
        /// so a sequence of adds lays fields out back to back.
        /// </summary>
        internal void add(byte value) {
            put(streamPointer, value); streamPointer++;
        }

        internal void add(sbyte value) {
            put(streamPointer, value); streamPointer++;
        }

        /// <summary>
        /// Example: at pointer 0, add((ushort)0x1234) stores 0x34, 0x12 in a Buffer or 0x12, 0x34
        /// in a ReversedBuffer, and moves the pointer to 2.
        /// </summary>
        internal void add(ushort value) {
            put(streamPointer, value); streamPointer += 2;
        }

        internal void add(short value) {
            put(streamPointer, value); streamPointer += 2;
        }

        /// <summary>
        /// Only the low three bytes of value are stored; the shifts in put24 drop the top byte.
        /// </summary>
        internal void add24(uint value) {
            put24(streamPointer, value); streamPointer += 3;
        }

        internal void add(uint value) {
            put(streamPointer, value); streamPointer += 4;
        }

        internal void add(int value) {
           put(streamPointer, value); streamPointer += 4;
        }

        /// <summary>
        /// The stream getters read at the pointer and then advance it by the width read, mirroring
        /// add.
        /// </summary>
        internal byte getByte() {
            var result = getByte(streamPointer); streamPointer++; return result;
        }

        internal short getInt16() {
            var result = getInt16(streamPointer); streamPointer += 2; return result;
        }

        internal ushort getUInt16() {
            var result = getUInt16(streamPointer); streamPointer += 2; return result;
        }

        internal int getInt32() {
            var result = getInt32(streamPointer); streamPointer += 4; return result;
        }

        internal uint getUInt32() {
            var result = getUInt32(streamPointer); streamPointer += 4; return result;
        }

        internal byte getByte(int index) {
            return byteArray[index];
        }

        internal void put(int index, sbyte value) {
            byteArray[index] = (byte)value;
        }

        internal void put(int index, byte value) {
            byteArray[index] = value;
        }

        /// <summary>
        /// Unsigned values are reinterpreted as signed values of the same width, keeping the bit
        /// pattern, so one virtual method per width does the byte split.
        /// </summary>
        internal void put(int index, ushort value) {
            put(index, (short)value);
        }

        internal void put24(int index, uint value) {
            put24(index, (int)value);
        }

        internal void put(int index, uint value) {
            put(index, (int)value);
        }

        /// <summary>
        /// Reverses that cast: bytes that getInt16 reads as -1 come back as 65535.
        /// </summary>
        internal ushort getUInt16(int index) {
            return (ushort)getInt16(index);
        }

        internal uint getUInt24(int index) {
            return (uint)getInt24(index);
        }

        internal uint getUInt32(int index) {
            return (uint)getInt32(index);
        }

        /// <summary>
        /// Little-endian: index holds the low byte, and casting the high byte to sbyte makes the
        /// result negative when its top bit is set. Example: 0x34 then 0x92 gives 52 + (-110
        /// &lt;&lt; 8) = -28108, which is 0x9234 as a short.
        /// </summary>
        internal virtual short getInt16(int index) {
            int result = byteArray[index + 0]
                       + (((sbyte)byteArray[index + 1]) << 8);
            return (short)result;
        }

        /// <summary>
        /// Sign-extends from bit 23: bytes 0x00, 0x00, 0x80 give -128 &lt;&lt; 16 = -8388608.
        /// </summary>
        internal virtual int getInt24(int index) {
            var result = byteArray[index + 0]
                       + (byteArray[index + 1] << 8)
                       + (((sbyte)byteArray[index + 2]) << 16);
            return result;
        }

        /// <summary>
        /// The lower three bytes are added as unsigned values and only the top byte carries the
        /// sign.
        /// </summary>
        internal virtual int getInt32(int index) {
            var result = byteArray[index + 0]
                       + (byteArray[index + 1] << 8)
                       + (byteArray[index + 2] << 16)
                       + (((sbyte)byteArray[index + 3]) << 24);
            return result;
        }

        /// <summary>
        /// Splits value least significant byte first; the put2Bytes family decides where each byte
        /// lands, and that placement is the only thing ReversedBuffer changes on the write side.
        /// </summary>
        internal virtual void put(int index, short value) {
            put2Bytes(index, (byte)value, (byte)(value >> 8));
        }

        internal virtual void put24(int index, int value) {
            put3Bytes(index, (byte)value, (byte)(value >> 8), (byte)(value >> 16));
        }

        internal virtual void put(int index, int value) {
            put4Bytes(index, (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
        }
 
        protected virtual void put2Bytes(int index, byte byte0, byte byte1) {
            byteArray[index + 0] = byte0;
            byteArray[index + 1] = byte1;
        }
        protected virtual void put3Bytes(int index, byte byte0, byte byte1, byte byte2) {
            byteArray[index + 0] = byte0;
            byteArray[index + 1] = byte1;
            byteArray[index + 2] = byte2;
        }
        protected virtual void put4Bytes(int index, byte byte0, byte byte1, byte byte2, byte byte3) {
            byteArray[index + 0] = byte0;
            byteArray[index + 1] = byte1;
            byteArray[index + 2] = byte2;
            byteArray[index + 3] = byte3;
        }
    }

    /// <summary>
    /// Big-endian variant with the most significant byte at the lowest index; ZenveDor uses it both
    /// to parse status and to pack commands.
    /// </summary>
    internal class ReversedBuffer : Buffer {
        internal ReversedBuffer(int length)
            : base(length) {
        }

        /// <summary>
        /// Mirror of Buffer.getInt16 with the signed high byte at index; for example 0x92 then 0x34
        /// gives -28108.
        /// </summary>
        internal override short getInt16(int index) {
            var result = byteArray[index + 1]
                       + (((sbyte)byteArray[index + 0]) << 8);
            return (short)result;
        }

        internal override int getInt24(int index) {
            var result = byteArray[index + 2]
                       + (byteArray[index + 1] << 8)
                       + (((sbyte)byteArray[index + 0]) << 16);
            return result;
        }

        internal override int getInt32(int index) {
            var result = byteArray[index + 3]
                       + (byteArray[index + 2] << 8)
                       + (byteArray[index + 1] << 16)
                       + (((sbyte)byteArray[index + 0]) << 24);
            return result;
        }

        /// <summary>
        /// byte0 is always the least significant byte, so it goes to the highest index.
        /// </summary>
        protected override void put2Bytes(int index, byte byte0, byte byte1) {
            byteArray[index + 1] = byte0;
            byteArray[index + 0] = byte1;
        }
        protected override void put3Bytes(int index, byte byte0, byte byte1, byte byte2) {
            byteArray[index + 2] = byte0;
            byteArray[index + 1] = byte1;
            byteArray[index + 0] = byte2;
        }
        protected override void put4Bytes(int index, byte byte0, byte byte1, byte byte2, byte byte3) {
            byteArray[index + 3] = byte0;
            byteArray[index + 2] = byte1;
            byteArray[index + 1] = byte2;
            byteArray[index + 0] = byte3;
        }
    }
}
