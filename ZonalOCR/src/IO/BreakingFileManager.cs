/*
 * Loads one document, PDF or image, through a splitter chosen by extension, and writes either the
 * whole document or a page range of it as a PDF. The splitter is also the loader that owns the
 * file, reached through the fileLoader cast. LoadFile must therefore run before GetFilePart,
 * GetFile or SaveFilePart. Loading a new file disposes the previous loader.
 */
using System;
using System.IO;
using Drarivan.Forms;
using Drarivan.PdfXpressSdk;
using ZonalOCR.Exceptions;
using ZonalOCR.Helpers;

namespace ZonalOCR.IO
{
    public class BreakingFileManager : IDisposable
    {
        private IFileSplitter fileSplitter;
        private LicenseKeychain license;

        /// <summary>
        /// The same object as fileSplitter, seen through IFileLoader; it is null before the first
        /// load.
        /// </summary>
        private IFileLoader fileLoader => fileSplitter as IFileLoader;

        public BreakingFileManager(LicenseKeychain license)
        {
            this.license = license;
        }

        public void LoadFile(string filename)
        {
            if (fileLoader != null)
            {
                fileLoader.Dispose();
            }

            fileSplitter = FileFactory.CreateFileSplitter(Path.GetExtension(filename), license);
            // Splitters must also be loaders, because loading and the page count go through that
            // interface.
            if (fileLoader == null) { throw new Exception("PageReader does not implement IFileLoader"); }
            fileLoader.LoadFile(filename);
        }

        /// <summary>
        /// Page numbers are zero-based and inclusive at both ends, as GetFile's range of 0 to
        /// PageCount - 1 shows.
        /// </summary>
        public Document GetFilePart(int beginPage, int endPage)
        {
            LogHelper.Info("GetFilePart is started");
            Document part = fileSplitter.GetPages(beginPage, endPage);
            LogHelper.Info("GetFilePart is finished");
            return part;
        }

        public Document GetFile()
        {
            LogHelper.Info("GetFile is started");
            Document fullFile = fileSplitter.GetPages(0, fileLoader.PageCount - 1);
            LogHelper.Info("GetFile is finished");
            return fullFile;
        }

        public void SaveFilePart(string outputFilename, int beginPage, int endPage = -1, bool compress = false)
        {
            // -1 means "through the last page". For example, beginPage 1 on a 5-page file saves
            // pages 1 to 4.
            if (endPage == -1)
            {
                endPage = fileLoader.PageCount - 1;
            }

            // A range that ends before it starts is reported as having no pages. For example,
            // beginPage 1 on a one-page file gives an end of 0.
            if ((endPage - beginPage) < 0)
            {
                throw new FileHasNoPagesException();
            }

            LogHelper.Info(string.Format("SaveFilePart is started begin {0} end {1} outname {2}", beginPage, endPage, outputFilename));
            // The extracted document is disposed after saving, so only the file on disk remains.
            using (Document document = GetFilePart(beginPage, endPage))
            {
                SaveOptions saveOptions = new SaveOptions();
                saveOptions.Filename = outputFilename;
                saveOptions.Overwrite = true;
                saveOptions.Compress = compress;

                document.Save(saveOptions);
            }
            LogHelper.Info("SaveFilePart is finished");
        }

        public void SaveFile(string filename, string outputFilename, bool compress = false)
        {
            LogHelper.Info(string.Format("SaveFile is started filename {0} outname {1}", filename, outputFilename));
            // A PDF source is copied byte for byte; the loaded document and the compress flag are
            // not used, and the finished log line is skipped.
            if (FileExtensionHelper.IsPdfExtension(Path.GetExtension(filename)))
            {
                System.IO.File.Copy(filename, outputFilename, true);
                return;
            }

            using (Document document = GetFile())
            {
                SaveOptions saveOptions = new SaveOptions();
                saveOptions.Filename = outputFilename;
                saveOptions.Overwrite = true;
                saveOptions.Compress = compress;

                document.Save(saveOptions);
            }
            LogHelper.Info("SaveFile is finished");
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
