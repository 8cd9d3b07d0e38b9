/*
 * Opens a PDF through PdfXpress, from a path or from bytes, and keeps the open Document in a
 * public field for the subclasses that split or render it. Each loader creates its own PdfXpress
 * instance, which the constructor initializes and licenses and Dispose releases; Clear disposes
 * only the document. A byte array that cannot be opened is logged and reported as false.
 */
using System;
using System.IO;
using Drarivan.Forms;
using Drarivan.PdfXpressSdk;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;
using ZonalOcrLogger;

namespace ZonalOCR.IO
{
    public class PdfFileLoader : IFileLoader
    {
        public Document pdfDocument;
        public int PageCount { get; set; }

        protected PdfXpress pdfXpress = new PdfXpress();

        public PdfFileLoader(LicenseKeychain license)
        {
            InitPdfXpress(license.PdfXpress);
        }

        private void InitPdfXpress(ComponentLicense license)
        {
            pdfXpress.Initialize();
            pdfXpress.SetLicense(license);
        }

        public bool LoadFile(string file)
        {
            Clear();
            // Only a .pdf path is accepted; any other extension throws before the file is read.
            if (!FileExtensionHelper.IsPdfExtension(Path.GetExtension(file)))
            {
                throw new Exception("PdfReader loads only pdf files");
            }
            byte[] rawBytes = File.ReadAllBytes(file);
            try
            {
                return LoadFile(rawBytes);
            }
            finally
            {
                if (rawBytes != null)
                {
                    // The bytes read from disk are zeroed when loading ends, whether loading
                    // succeeded or threw.
                    Array.Clear(rawBytes, 0, rawBytes.Length);
                    rawBytes = null;
                }
            }
        }

        public bool LoadFile(byte[] file)
        {
            try
            {
                Clear();
                pdfDocument = new Document(pdfXpress, new OpenOptions(), file);
                // A document that reports zero pages is counted as one page.
                PageCount = pdfDocument.PageCount > 0 ? pdfDocument.PageCount : 1;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
            return true;
        }

        public void Clear()
        {
            if (pdfDocument != null)
            {
                pdfDocument.Dispose();
            }
        }

        public void Dispose()
        {
            // The document is released first, then the PdfXpress instance that opened it.
            Clear();
            if (pdfXpress != null)
            {
                pdfXpress.Dispose();
            }
        }
    }
}
