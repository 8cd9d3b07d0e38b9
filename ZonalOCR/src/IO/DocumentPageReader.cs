/*
 * Wraps a page reader chosen by file extension. It loads a document from a path or from bytes and
 * returns single pages as bitmaps. The reader is also its own IFileLoader, which supplies
 * PageCount, Clear and Dispose, and a new load disposes the previous loader. LoadFile must run
 * before PageCount or GetPageBitmap.
 */
using System;
using System.Drawing;
using System.IO;
using Drarivan.PdfXpressSdk;
using Drarivan.Forms;
using ZonalOCR.Helpers;

namespace ZonalOCR.IO
{
    public class DocumentPageReader : IDisposable
    {
        public int PageCount
        {
            get
            {
                // Before any load fileLoader is null, so reading PageCount throws a
                // NullReferenceException.
                return fileLoader.PageCount;
            }
        }

        private IPageReader pageReader;
        private LicenseKeychain license;
        private IFileLoader fileLoader => pageReader as IFileLoader;

        public DocumentPageReader(LicenseKeychain license)
        {
            this.license = license;
        }

        public bool LoadFile(string file)
        {
            if (fileLoader != null)
            {
                fileLoader.Dispose();
            }

            pageReader = FileFactory.CreatePageReader(Path.GetExtension(file), license);
            if (fileLoader == null) { throw new Exception("PageReader does not implement IFileLoader"); }
            // Returns the loader's result, which is false when the loader could not parse the
            // data.
            return fileLoader.LoadFile(file);
        }

        public bool LoadFile(byte[] data, string ext)
        {
            if (fileLoader != null)
            {
                fileLoader.Dispose();
            }

            // Bytes carry no file name, so the caller's extension picks the reader; it must
            // include the dot, such as ".pdf", to select the PDF reader.
            pageReader = FileFactory.CreatePageReader(ext, license);
            if (fileLoader == null) { throw new Exception("PageReader does not implement IFileLoader"); }
            return fileLoader.LoadFile(data);
        }

        public Bitmap GetPageBitmap(int pageNumber, bool autoBinarizePdf = false)
        {
            return pageReader.GetPageBitmap(pageNumber, autoBinarizePdf);
        }

        /// <summary>
        /// Clear frees the loaded data but keeps the reader; Dispose ends its use.
        /// </summary>
        public void Clear()
        {
            if (fileLoader != null)
            {
                fileLoader.Clear();
            }
        }

        public void Dispose()
        {
            if (fileLoader != null)
            {
                fileLoader.Dispose();
            }
        }
    }
}
