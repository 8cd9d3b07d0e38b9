// Stand-in for the Amyuni PDF document interop library (CDIntfEx), which cannot be had here.
// The real library is a PDF engine; this plain stand-in opens an existing PDF, accepts bookmarks and
// saves the document unchanged (it has no engine to write them). It holds no licence:
// SetLicenseKey accepts no key.
namespace CDIntfEx
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    [ComImport, Guid("083DD460-743B-436A-BF06-C97966EC57A8")]
    [CoClass(typeof(DocumentClass))]
    public interface Document
    {
    }

    [ComImport, Guid("3172E705-0BD7-4F33-A5BA-B5E174E5894B")]
    public interface IDIDocument
    {
        bool SetLicenseKey([MarshalAs(UnmanagedType.BStr)] string company, [MarshalAs(UnmanagedType.BStr)] string licenseKey);
        bool OpenEx([MarshalAs(UnmanagedType.BStr)] string fileName, [MarshalAs(UnmanagedType.BStr)] string password);
        bool SetBookmark(int page, [MarshalAs(UnmanagedType.BStr)] string name, int level);
        bool Save([MarshalAs(UnmanagedType.BStr)] string fileName);
    }

    [ClassInterface(ClassInterfaceType.None)]
    public class DocumentClass : Document, IDIDocument
    {
        private string openedFile;

        public bool SetLicenseKey(string company, string licenseKey)
        {
            return false;
        }

        public bool OpenEx(string fileName, string password)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The document does not exist.", fileName);
            openedFile = fileName;
            return true;
        }

        public bool SetBookmark(int page, string name, int level)
        {
            if (openedFile == null)
                throw new InvalidOperationException("No document is open.");
            return true;
        }

        public bool Save(string fileName)
        {
            if (openedFile == null)
                throw new InvalidOperationException("No document is open.");
            if (!string.Equals(Path.GetFullPath(fileName), Path.GetFullPath(openedFile), StringComparison.OrdinalIgnoreCase))
                File.Copy(openedFile, fileName, true);
            return true;
        }
    }
}
