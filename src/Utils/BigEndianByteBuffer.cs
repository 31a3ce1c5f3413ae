/*
 * Growable byte list for network messages with big-endian integers. Writes append, and
 * WriteFirstShort prepends a 16-bit value once the body is written. Reads advance positionIndex
 * one byte at a time. A byte past the end reads as 0 while the index still moves on, so a short
 * message yields zeros rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Utils
{
    /// <summary>
    /// Big-endian byte buffer of the network protocol: written in order, read from positionIndex.
    /// Strings are a u16 byte length followed by UTF-8 bytes; a read past the end gives 0 / false.
    /// </summary>
    public class BigEndianByteBuffer
    {
        private List<byte> _bytes;

        /// <summary>
        /// Next byte to read; public, so callers may move it, and CanRead rejects negative values.
        /// </summary>
        public int positionIndex;

        public BigEndianByteBuffer()
        {
            _bytes = new List<byte>();
        }

        public BigEndianByteBuffer(byte[] bytes)
        {
            _bytes = new List<byte>(bytes ?? new byte[0]);
            positionIndex = 0;
        }

        #region WRITE

        public void WriteByte(byte value)
        {
            _bytes.Add(value);
        }

        public void WriteBoolean(bool value)
        {
            _bytes.Add(value ? (byte)1 : (byte)0);
        }

        public void WriteShort(int value)
        {
            _bytes.Add((byte)(value >> 8));
            // Only the low 16 bits are kept: 300 is written as 0x01, 0x2C.
            _bytes.Add((byte)value);
        }

        public void WriteInt(int value)
        {
            _bytes.Add((byte)(value >> 24));
            _bytes.Add((byte)(value >> 16));
            _bytes.Add((byte)(value >> 8));
            _bytes.Add((byte)value);
        }

        public void WriteLong(long value)
        {
            // High 32 bits first, then low, matching ReadLong.
            WriteInt((int)(value >> 32));
            WriteInt((int)value);
        }

        public void WriteFloat(float value)
        {
            // The float's IEEE-754 bits travel as an int, e.g. 1.0f as 3F 80 00 00.
            WriteInt(BitConverter.SingleToInt32Bits(value));
        }

        public void WriteBytes(byte[] bytes)
        {
            _bytes.AddRange(bytes);
        }

        public void WriteUTF8(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The prefix is the UTF-8 byte count, not the character count, and must fit 16 bits:
            // "é" writes 00 02 C3 A9.
            WriteShort(bytes.Length);
            WriteBytes(bytes);
        }

        public void WriteString(string value)
        {
            WriteUTF8(value);
        }

        /// <summary>Inserts a 16-bit value before everything written so far (the packet length).</summary>
        public void WriteFirstShort(int value)
        {
            // After a 10-byte body, WriteFirstShort(10) makes the buffer 00 0A followed by the
            // body.
            _bytes.InsertRange(0, new byte[] { (byte)(value >> 8), (byte)value });
        }

        public int Count()
        {
            return _bytes.Count;
        }

        public byte[] ToArray()
        {
            return _bytes.ToArray();
        }

        #endregion

        #region READ

        public bool CanRead(int count)
        {
            // False for a negative count or a position outside the list.
            return count >= 0 && positionIndex >= 0 && positionIndex + count <= _bytes.Count;
        }

        public byte ReadByte()
        {
            byte value = CanRead(1) ? _bytes[positionIndex] : (byte)0;
            // The index advances even on a failed read, so later reads stay past the end and also
            // give 0.
            positionIndex++;
            return value;
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public short ReadShort()
        {
            // Operands are evaluated left to right, so the first byte read is the high one; bytes
            // FF FE give -2 after the cast.
            return (short)((ReadByte() << 8) | ReadByte());
        }

        public int ReadInt()
        {
            return (ReadByte() << 24) | (ReadByte() << 16) | (ReadByte() << 8) | ReadByte();
        }

        public long ReadLong()
        {
            long high = ReadInt();
            // The uint cast stops the low word's sign bits from spreading over the high word; a
            // low word of -1 would otherwise make the whole value -1.
            long low = (uint)ReadInt();
            return (high << 32) | low;
        }

        public float ReadFloat()
        {
            return BitConverter.Int32BitsToSingle(ReadInt());
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[Math.Max(count, 0)];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = ReadByte();
            }
            return bytes;
        }

        public string ReadString()
        {
            // The ushort cast reads lengths 0 to 65535, so lengths above 32767 do not turn
            // negative.
            int length = (ushort)ReadShort();
            return Encoding.UTF8.GetString(ReadBytes(length));
        }

        public byte[] ReadRemainingBytes()
        {
            // Reads nothing when positionIndex is at or past the end, since the count is then zero
            // or negative.
            return ReadBytes(_bytes.Count - positionIndex);
        }

        /// <summary>Reads a blob (i16 length N, then N bytes); null when it is not all there.</summary>
        public byte[] TryReadSerializeObjectBytesArray()
        {
            if (!CanRead(2))
            {
                return null;
            }

            // Here the length is signed: a negative value fails CanRead, and null is returned with
            // positionIndex already 2 bytes on.
            short length = ReadShort();
            if (!CanRead(length))
            {
                return null;
            }

            return ReadBytes(length);
        }

        #endregion
    }
}
