using System;

namespace ZonalOCR.IO
{
    /// <summary>
    /// Defines a file or stream loader.
    /// </summary>
    public interface IFileLoader : IDisposable
    {
        /// <summary>
        /// Number of pages in the last loaded file.
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// Both overloads return false when loading fails instead of throwing.
        /// </summary>
        bool LoadFile(string filename);
        bool LoadFile(byte[] data);

        /// <summary>
        /// Releases the loaded content while keeping the loader usable.
        /// </summary>
        void Clear();
    }
}
