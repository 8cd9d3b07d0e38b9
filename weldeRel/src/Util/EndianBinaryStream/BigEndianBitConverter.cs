using System;

namespace weldeRel.Util.EndianBinaryStream
{
    /// <summary>
    /// Equivalent of System.BitConverter, but with it's endiannes encapulsated.
    /// </summary>
    public sealed class BigEndianBitConverter : EndianBitConverter
    {
        #region Endianness of this converter
        /// <summary>
        /// Indicates the byte order ("endianess") in which data is converted using this class.
        /// </summary>
        /// <remarks>
        /// Different computer architectures store data using different byte orders. "Big-endian"
        /// means the most significant byte is on the left end of a word. "Little-endian" means the 
        /// most significant byte is on the right end of a word.
        /// </remarks>
        /// <returns>true if this converter is little-endian, false otherwise.</returns>
        public sealed override bool IsLittleEndian()     // method for compatibility; not recommended for new code
        {
            return false;
        }

        /// <summary>
        /// Indicates the byte order ("endianess") in which data is converted using this class.
        /// </summary>
        /// <remarks>
        /// Different computer architectures store data using different byte orders. "Big-endian"
        /// means the most significant byte is on the left end of a word. "Little-endian" means the 
        /// most significant byte is on the right end of a word.
        /// </remarks>
        /// <returns>true if this converter is little-endian, false otherwise.</returns>
        public sealed override Endianness Endianness
        {
            get { return Endianness.BigEndian; }
        }
        #endregion

        #region Protected utility methods implementing abstract methods in EndianBitConverter
        /// <summary>
        /// Copies the specified number of bytes from value to buffer, starting at index.
        /// </summary>
        /// <param name="value">The value to copy, as a long.</param>
        /// <param name="bytes">The number of bytes to copy</param>
        /// <param name="buffer">The byte array to copy the bytes into</param>
        /// <param name="index">The first byte to copy</param>
        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            // The least significant byte goes to the highest index. For example, value 0x0102 with
            // 2 bytes at index 0 gives buffer[0]=0x01 and buffer[1]=0x02.
            int endOffset = index + bytes - 1;
            for (int i = 0; i < bytes; i++)
            {
                // Only the low `bytes` bytes of value are written; higher bytes are dropped
                // without error.
                buffer[endOffset - i] = unchecked((byte)(value & 0xff));
                value >>= 8;
            }
        }

        /// <summary>
        /// Returns a value built from the specified number of bytes from the given buffer,
        /// starting at index.
        /// </summary>
        /// <param name="buffer">The data in byte array format</param>
        /// <param name="startIndex">The first index to use</param>
        /// <param name="bytesToConvert">The number of bytes to use</param>
        /// <returns>The value of the built from the given bytes</returns>
        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                // Each byte shifts the total left by 8, so the first byte ends up most
                // significant. For example, {0x01, 0x02} gives 0x0102. More than 8 bytes shift the
                // first ones out.
                ret = unchecked((ret << 8) | buffer[startIndex + i]);
            }
            return ret;
        }
        #endregion
    }
}
