using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// Reads what Outlook (or another shell source of virtual files) drops: the file names from
    /// "FileGroupDescriptor" and each file's contents from "FileContents", which the plain WPF data
    /// object only returns for the first file. Other formats are handed on to the WPF data object.
    /// </summary>
    public class OutlookDataObject
    {
        private const string FileGroupDescriptor = "FileGroupDescriptor";
        private const string FileGroupDescriptorW = "FileGroupDescriptorW";
        private const string FileContents = "FileContents";

        // FILEDESCRIPTORA / FILEDESCRIPTORW: the file name (MAX_PATH characters) starts at byte 72.
        private const int FileNameOffset = 72;
        private const int MaxPath = 260;
        private const int DescriptorSizeA = FileNameOffset + MaxPath;
        private const int DescriptorSizeW = FileNameOffset + MaxPath * 2;

        [DllImport("ole32.dll")]
        private static extern int CreateILockBytesOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out ILockBytes ppLkbyt);

        [DllImport("ole32.dll")]
        private static extern int StgCreateDocfileOnILockBytes(ILockBytes plkbyt, uint grfMode, uint reserved, out IStorage ppstgOpen);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);

        private readonly System.Windows.IDataObject data;

        public OutlookDataObject(System.Windows.IDataObject data)
        {
            this.data = data;
        }

        /// <summary>
        /// "FileGroupDescriptor" gives the dropped file names (string[]), "FileContents" their
        /// contents (MemoryStream[], in the same order); any other format comes from the WPF data
        /// object.
        /// </summary>
        public object GetData(string format)
        {
            switch (format)
            {
                case FileGroupDescriptor:
                case FileGroupDescriptorW:
                    return GetFileNames();
                case FileContents:
                    string[] names = GetFileNames();
                    var contents = new MemoryStream[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        contents[i] = GetFileContents(i);
                    }
                    return contents;
                default:
                    return data.GetData(format);
            }
        }

        private string[] GetFileNames()
        {
            bool unicode = data.GetDataPresent(FileGroupDescriptorW);
            var stream = (MemoryStream)data.GetData(unicode ? FileGroupDescriptorW : FileGroupDescriptor);
            byte[] bytes = stream.ToArray();
            int count = BitConverter.ToInt32(bytes, 0);
            int size = unicode ? DescriptorSizeW : DescriptorSizeA;
            var names = new string[count];
            for (int i = 0; i < count; i++)
            {
                int nameStart = 4 + i * size + FileNameOffset;
                string name = unicode
                    ? Encoding.Unicode.GetString(bytes, nameStart, MaxPath * 2)
                    : Encoding.Default.GetString(bytes, nameStart, MaxPath);
                int end = name.IndexOf('\0');
                names[i] = end >= 0 ? name.Substring(0, end) : name;
            }
            return names;
        }

        /// <summary>
        /// Asks the source for the contents of file index (FORMATETC.lindex); the source answers
        /// with a stream, global memory, or a storage (an Outlook message).
        /// </summary>
        private MemoryStream GetFileContents(int index)
        {
            var comData = (ComDataObject)data;
            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(FileContents).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTORAGE
            };
            STGMEDIUM medium;
            comData.GetData(ref format, out medium);
            try
            {
                switch (medium.tymed)
                {
                    case TYMED.TYMED_ISTREAM:
                        return ReadStream((IStream)Marshal.GetObjectForIUnknown(medium.unionmember));
                    case TYMED.TYMED_HGLOBAL:
                        return ReadGlobal(medium.unionmember);
                    case TYMED.TYMED_ISTORAGE:
                        return ReadStorage((IStorage)Marshal.GetObjectForIUnknown(medium.unionmember));
                    default:
                        throw new NotSupportedException("Unsupported medium " + medium.tymed + " for dropped file contents.");
                }
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        private static MemoryStream ReadStream(IStream stream)
        {
            System.Runtime.InteropServices.ComTypes.STATSTG stat;
            stream.Stat(out stat, 1 /* STATFLAG_NONAME */);
            var buffer = new byte[stat.cbSize];
            stream.Read(buffer, buffer.Length, IntPtr.Zero);
            Marshal.ReleaseComObject(stream);
            return new MemoryStream(buffer);
        }

        private static MemoryStream ReadGlobal(IntPtr hGlobal)
        {
            IntPtr pointer = GlobalLock(hGlobal);
            try
            {
                var buffer = new byte[(int)GlobalSize(hGlobal).ToUInt32()];
                Marshal.Copy(pointer, buffer, 0, buffer.Length);
                return new MemoryStream(buffer);
            }
            finally
            {
                GlobalUnlock(hGlobal);
            }
        }

        /// <summary>
        /// Copies the storage into a compound file in memory and returns its bytes (a .msg file).
        /// </summary>
        private static MemoryStream ReadStorage(IStorage source)
        {
            ILockBytes lockBytes;
            Marshal.ThrowExceptionForHR(CreateILockBytesOnHGlobal(IntPtr.Zero, true, out lockBytes));
            IStorage target;
            // STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE
            Marshal.ThrowExceptionForHR(StgCreateDocfileOnILockBytes(lockBytes, 0x00001012, 0, out target));
            try
            {
                source.CopyTo(0, null, IntPtr.Zero, target);
                lockBytes.Flush();
                target.Commit(0);

                System.Runtime.InteropServices.ComTypes.STATSTG stat;
                lockBytes.Stat(out stat, 1);
                var buffer = new byte[stat.cbSize];
                lockBytes.ReadAt(0, buffer, buffer.Length, null);
                return new MemoryStream(buffer);
            }
            finally
            {
                Marshal.ReleaseComObject(target);
                Marshal.ReleaseComObject(lockBytes);
                Marshal.ReleaseComObject(source);
            }
        }

        [ComImport, Guid("0000000A-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ILockBytes
        {
            void ReadAt(long ulOffset, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pv, int cb, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pcbRead);
            void WriteAt(long ulOffset, IntPtr pv, int cb, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pcbWritten);
            void Flush();
            void SetSize(long cb);
            void LockRegion(long libOffset, long cb, int dwLockType);
            void UnlockRegion(long libOffset, long cb, int dwLockType);
            void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag);
        }

        [ComImport, Guid("0000000B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IStorage
        {
            void CreateStream(string pwcsName, uint grfMode, uint reserved1, uint reserved2, out IStream ppstm);
            void OpenStream(string pwcsName, IntPtr reserved1, uint grfMode, uint reserved2, out IStream ppstm);
            void CreateStorage(string pwcsName, uint grfMode, uint reserved1, uint reserved2, out IStorage ppstg);
            void OpenStorage(string pwcsName, IStorage pstgPriority, uint grfMode, IntPtr snbExclude, uint reserved, out IStorage ppstg);
            void CopyTo(uint ciidExclude, Guid[] rgiidExclude, IntPtr snbExclude, IStorage pstgDest);
            void MoveElementTo(string pwcsName, IStorage pstgDest, string pwcsNewName, uint grfFlags);
            void Commit(uint grfCommitFlags);
            void Revert();
            void EnumElements(uint reserved1, IntPtr reserved2, uint reserved3, out IntPtr ppenum);
            void DestroyElement(string pwcsName);
            void RenameElement(string pwcsOldName, string pwcsNewName);
            void SetElementTimes(string pwcsName, ref System.Runtime.InteropServices.ComTypes.FILETIME pctime, ref System.Runtime.InteropServices.ComTypes.FILETIME patime, ref System.Runtime.InteropServices.ComTypes.FILETIME pmtime);
            void SetClass(ref Guid clsid);
            void SetStateBits(uint grfStateBits, uint grfMask);
            void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, uint grfStatFlag);
        }
    }
}
