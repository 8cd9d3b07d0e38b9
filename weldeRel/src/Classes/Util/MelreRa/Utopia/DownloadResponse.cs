/*
 * Carries a downloaded file's name, extension, byte length and content stream for the caller to
 * read.
 */
using System.IO;

namespace weldeRel.Classes.Util.MelreRa.Utopia {

  public class DownloadResponse {

    public string FileName { get; set; }

    public string Extension { get; set; }

    public long ContentLength { get; set; }

    public Stream FileStream { get; set; }

  } // DownloadResponse class

} // namespace
