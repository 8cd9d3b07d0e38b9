namespace weldeRel.Util.EndianBinaryStream
{
    /// <summary>
    /// LittleEndianBitConverter copies a number of bytes
    /// starting with the lowest byte followed by higher
    /// bytes.
    /// Example: 0x0a0b0c0d is stored as 0d 0c 0b 0a
    /// </summary>
    public sealed class LittleEndianBitConverter : EndianBitConverter
    {
        /// <summary>
        /// Indicates if the bit converter is little endian.
        /// </summary>
        /// <returns>Returns true</returns>
        public sealed override bool IsLittleEndian()
        {
            return true;
        }

        /// <summary>
        /// Gets the kind of endianness, which is little endian in this case.
        /// </summary>
        /// <value>Returns Endianness.LittleEndian</value>
        public sealed override Endianness Endianness
        {
            get { return Endianness.LittleEndian; }
        }

        #region Conversion implementations

        /// <inheritdoc/>
        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            // Only the low `bytes` bytes of value are written, lowest first. Example: 0x0a0b0c0d
            // with bytes = 4 at index 0 gives 0d 0c 0b 0a.
            for (int i = 0; i < bytes; i++)
            {
                buffer[i + index] = unchecked((byte)(value & 0xff));
                value >>= 8;
            }
        }


        /// <inheritdoc/>
        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                // Reads from the last byte backwards so the highest byte is shifted in first.
                // There is no sign extension, so one byte 0xff gives 255.
                ret = (ret << 8) | buffer[startIndex + bytesToConvert - 1 - i];
            }
            return ret;
        }

        #endregion
    }
}
