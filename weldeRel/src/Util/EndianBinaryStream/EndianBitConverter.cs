using System;

namespace weldeRel.Util.EndianBinaryStream
{
    /// <summary>
    /// Like System.BitConverter, but the byte order is chosen by the subclass instead of following
    /// the machine. A subclass only says how a value's bytes are laid out (CopyBytesImpl) and read
    /// back (FromBytes); everything else is shared here.
    /// </summary>
    public abstract class EndianBitConverter
    {
        private static readonly LittleEndianBitConverter little = new LittleEndianBitConverter();
        private static readonly BigEndianBitConverter big = new BigEndianBitConverter();

        public static LittleEndianBitConverter Little
        {
            get { return little; }
        }

        public static BigEndianBitConverter Big
        {
            get { return big; }
        }

        public abstract bool IsLittleEndian();

        public abstract Endianness Endianness { get; }

        /// <summary>
        /// Writes the low <paramref name="bytes"/> bytes of value into buffer at index.
        /// </summary>
        protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);

        /// <summary>
        /// Reads a value of <paramref name="bytesToConvert"/> bytes from buffer at startIndex.
        /// </summary>
        protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);

        #region To bytes
        public byte[] GetBytes(bool value) { return GetBytes(value ? 1L : 0L, 1); }
        public byte[] GetBytes(char value) { return GetBytes(value, 2); }
        public byte[] GetBytes(short value) { return GetBytes(value, 2); }
        public byte[] GetBytes(ushort value) { return GetBytes(value, 2); }
        public byte[] GetBytes(int value) { return GetBytes(value, 4); }
        public byte[] GetBytes(uint value) { return GetBytes(value, 4); }
        public byte[] GetBytes(long value) { return GetBytes(value, 8); }
        public byte[] GetBytes(ulong value) { return GetBytes(unchecked((long)value), 8); }
        public byte[] GetBytes(float value) { return GetBytes(SingleToInt32(value), 4); }
        public byte[] GetBytes(double value) { return GetBytes(BitConverter.DoubleToInt64Bits(value), 8); }

        public void CopyBytes(bool value, byte[] buffer, int index) { CopyBytes(value ? 1L : 0L, 1, buffer, index); }
        public void CopyBytes(char value, byte[] buffer, int index) { CopyBytes(value, 2, buffer, index); }
        public void CopyBytes(short value, byte[] buffer, int index) { CopyBytes(value, 2, buffer, index); }
        public void CopyBytes(ushort value, byte[] buffer, int index) { CopyBytes(value, 2, buffer, index); }
        public void CopyBytes(int value, byte[] buffer, int index) { CopyBytes(value, 4, buffer, index); }
        public void CopyBytes(uint value, byte[] buffer, int index) { CopyBytes(value, 4, buffer, index); }
        public void CopyBytes(long value, byte[] buffer, int index) { CopyBytes(value, 8, buffer, index); }
        public void CopyBytes(ulong value, byte[] buffer, int index) { CopyBytes(unchecked((long)value), 8, buffer, index); }
        public void CopyBytes(float value, byte[] buffer, int index) { CopyBytes(SingleToInt32(value), 4, buffer, index); }
        public void CopyBytes(double value, byte[] buffer, int index) { CopyBytes(BitConverter.DoubleToInt64Bits(value), 8, buffer, index); }
        #endregion

        #region From bytes
        public bool ToBoolean(byte[] value, int startIndex) { CheckArguments(value, startIndex, 1); return value[startIndex] != 0; }
        public char ToChar(byte[] value, int startIndex) { return unchecked((char)CheckedFromBytes(value, startIndex, 2)); }
        public short ToInt16(byte[] value, int startIndex) { return unchecked((short)CheckedFromBytes(value, startIndex, 2)); }
        public ushort ToUInt16(byte[] value, int startIndex) { return unchecked((ushort)CheckedFromBytes(value, startIndex, 2)); }
        public int ToInt32(byte[] value, int startIndex) { return unchecked((int)CheckedFromBytes(value, startIndex, 4)); }
        public uint ToUInt32(byte[] value, int startIndex) { return unchecked((uint)CheckedFromBytes(value, startIndex, 4)); }
        public long ToInt64(byte[] value, int startIndex) { return CheckedFromBytes(value, startIndex, 8); }
        public ulong ToUInt64(byte[] value, int startIndex) { return unchecked((ulong)CheckedFromBytes(value, startIndex, 8)); }
        public float ToSingle(byte[] value, int startIndex) { return Int32ToSingle(ToInt32(value, startIndex)); }
        public double ToDouble(byte[] value, int startIndex) { return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex)); }
        #endregion

        private byte[] GetBytes(long value, int bytes)
        {
            byte[] buffer = new byte[bytes];
            CopyBytesImpl(value, bytes, buffer, 0);
            return buffer;
        }

        private void CopyBytes(long value, int bytes, byte[] buffer, int index)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (index < 0 || buffer.Length < index + bytes)
            {
                throw new ArgumentOutOfRangeException("index", "Buffer not big enough for value");
            }
            CopyBytesImpl(value, bytes, buffer, index);
        }

        private long CheckedFromBytes(byte[] value, int startIndex, int bytesToConvert)
        {
            CheckArguments(value, startIndex, bytesToConvert);
            return FromBytes(value, startIndex, bytesToConvert);
        }

        private static void CheckArguments(byte[] value, int startIndex, int bytesRequired)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (startIndex < 0 || startIndex > value.Length - bytesRequired)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }
        }

        private static int SingleToInt32(float value)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
        }

        private static float Int32ToSingle(int value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
        }
    }
}
