/*
 * Packs a file into a tar archive with three entries in fixed order (Header, Meta, Content) and
 * reads such archives back. The Header is stored as plain XML and names the key version. Meta is
 * AES-encrypted with that version's key and IV. The path-based writer encrypts Content through
 * GetEncryptedStream, while the stream-based writers store the given stream as it is. Readers walk
 * the entries in the same order: they parse the Header to choose the decryptor, decrypt Meta, and
 * buffer Content in memory or, above MaxBufferedFileSizeInBytes, in a temp file that
 * DeleteTempFile removes. Key material comes from the ServerSettings instance chosen by the port
 * argument.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using System.Xml.Serialization;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Tar;

using weldeRel;
using System.Windows.Forms;
using weldeRel.Commands;

namespace weldeRel.Data
{
    /// <summary>
    /// The constructor is private, so instances are created only inside the class, by
    /// ReadAldenoFile and GetContentStream. A read instance holds the parsed header, the decrypted
    /// meta and the still-encrypted content.
    /// </summary>
    public class aldenoDocument
    {
        /// <summary>
        /// Shape of the transform that TransformFile runs into its temp file. DecriptFile(int,
        /// Stream, Stream, int) matches it, with cryptKey choosing the key version.
        /// </summary>
        public delegate void DesiredTransformFunc(int instancePort, Stream inContent, Stream outContent, int cryptKey);

        public const string aldenoExt = ".aldeno";
        /// <summary>
        /// Size limit of 15 MiB (15 × 1024 × 1024 bytes). Above it, content is cached in a temp
        /// file instead of a MemoryStream, both when writing and when reading.
        /// </summary>
        public const long MaxBufferedFileSizeInBytes = 15728640L;

        public aldenoArchiveMeta Meta
        {
            get { return meta; }
            set { meta = value; }
        }

        public string FilePath { get; set; }

        /// <summary>
        /// Rewinds a seekable content stream on every get, so each caller reads the stored bytes
        /// from the start even if an earlier reader left the stream at its end.
        /// </summary>
        public Stream Content
        {
            get
            {
                if (cryptContent != null && cryptContent.CanSeek)
                    cryptContent.Position = 0;
                return cryptContent; 
            }
        }

        /// <summary>
        /// Server ID from the meta, which CreateMeta fills from the instance's LicenseKey.
        /// </summary>
        public string SSID
        {
            get { return meta.ServerID; }
        }

        public int CrptoVersion
        {
            get { return header.KeyVersion; }
        }

        public string Name
        {
            get { return meta.Name; }
        }

        public string Length
        {
            get { return meta.Length; }
        }

        public string LastWriteTime
        {
            get { return meta.LastWriteTime; }
        }

        public string CryptHash
        {
            get { return header.CryptHash; }
        }

        public string TempFilePath { get; set; }

        aldenoArchiveHeader header;
        aldenoArchiveMeta meta;
        private Stream cryptContent;

        private aldenoDocument() { }

        /// <summary>
        /// Adds the source file's size as a decimal string and its last write time as a tick-count
        /// string to the basic meta. The file must exist, or reading FileInfo.Length throws.
        /// </summary>
        public static aldenoArchiveMeta CreateMeta(int port, string fileIn, string displayName)
        {
            FileInfo fI = new FileInfo(fileIn);
            aldenoArchiveMeta meta = CreateMeta(port, displayName);
            meta.Length = fI.Length.ToString();
            meta.LastWriteTime = fI.LastWriteTime.Ticks.ToString();
            return meta;
        }

        public static aldenoArchiveMeta CreateMeta(int port, string displayName)
        {
            return new aldenoArchiveMeta()
            {
                Name = displayName,
                ServerID = weldeRel.Settings.ServerSettings.GetInstance(port).LicenseKey
            };
        }

        /// <summary>
        /// Stores inData as the Content entry as it is, under a header whose KeyVersion is the
        /// instance's active index. No CryptHash is set on this path.
        /// </summary>
        public static void WriteAldenoFileEx(int instancePort, Stream inData, string outPath, aldenoArchiveMeta meta)
        {
            aldenoArchiveHeader header = new aldenoArchiveHeader();
            header.KeyVersion = weldeRel.Settings.ServerSettings.GetInstance(instancePort).ActiveCryptIndex;
            WriteAldenoFile(instancePort, meta, header, outPath, inData);
        }

        /// <summary>
        /// Builds a header with the active key version and hands off to the path-based writer,
        /// which encrypts the file at inPath before archiving it.
        /// </summary>
        public static void WriteAldenoFile(int instancePort, string inPath, string outPath, aldenoArchiveMeta meta)
        {
            aldenoArchiveHeader header = new aldenoArchiveHeader();
            header.KeyVersion = weldeRel.Settings.ServerSettings.GetInstance(instancePort).ActiveCryptIndex;
            header.CryptHash = ComputeSHA1Hash(inPath);
            WriteAldenoFile(instancePort, inPath, meta, header, outPath);
        }

        /// <summary>
        /// Rewrites the document to its own FilePath with its current header and meta, using the
        /// content bytes as held, so stored content is not encrypted again. ReadAldenoFile buffers
        /// every entry before closing its tar stream, so the content no longer depends on the
        /// archive being read.
        /// </summary>
        public static void WriteAldenoFile(int instancePort, aldenoDocument aldenoDoc)
        {
            
            WriteAldenoFile(instancePort, aldenoDoc.meta, aldenoDoc.header, aldenoDoc.FilePath, aldenoDoc.Content);
        }

        private static void WriteAldenoFile(int instancePort, string inPath, aldenoArchiveMeta meta, aldenoArchiveHeader header, string outPath)
        {
            header.CryptHash = ComputeSHA1Hash(inPath);
            FileStream fs = File.OpenRead(inPath);
            long fsLength = fs.Length;
            // Example: a 20 MiB source exceeds the 15 MiB limit, so the encrypted copy goes to a
            // temp file instead of memory.
            bool cacheToDisk = fsLength > MaxBufferedFileSizeInBytes;

            Stream encryptedContent = GetEncryptedStream(
                instancePort, fs, cacheToDisk);
            // Only the disk-cached case yields a FileStream. Its path is kept so the temp file can
            // be deleted once the archive is written.
            FileStream cacheFile = encryptedContent as FileStream;
            string cacheFilePath = cacheFile != null ? cacheFile.Name : null;
            try
            {
                WriteAldenoFile(
                    instancePort, meta, header, outPath,
                    encryptedContent);
            }
            finally
            {
                // Runs even if writing fails, so the encrypted copy is always closed and any temp
                // cache file is removed.
                encryptedContent.Close();
                if (cacheFilePath != null && File.Exists(cacheFilePath))
                    File.Delete(cacheFilePath);
            }
        }

        /// <summary>
        /// Writes the archive at outPath, replacing any existing file. ReadAldenoFile,
        /// GetAldenoMeta and GetContentStream take entries by position, not by name, so they rely
        /// on the order Header, Meta, Content.
        /// </summary>
        private static void WriteAldenoFile(int instancePort, aldenoArchiveMeta meta, aldenoArchiveHeader header, string outPath, Stream content)
        {
            #region TarEntries

            // The header stays unencrypted so that a reader can learn KeyVersion before it has a
            // key.
            string HeaderXml = header.ToXml();

            byte[] headerBuffer = Encoding.Default.GetBytes(HeaderXml);

            

            // Meta is encrypted with the key of the KeyVersion the header carries, so readers
            // decrypt it with that same version.
            ICryptoTransform eTransform =
                new AesCryptoServiceProvider().CreateEncryptor(
                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetKeyArray(header.KeyVersion),
                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetIVArray(header.KeyVersion));

            MemoryStream encryptedMetaBuffer = new MemoryStream();

            EncriptFile(Encoding.UTF8.GetBytes(meta.ToXml()), encryptedMetaBuffer, eTransform);

            // EncriptFile leaves the MemoryStream open, so its bytes can be taken here. Their
            // count becomes the Meta entry size.
            byte[] encBuff = encryptedMetaBuffer.ToArray();

            #endregion


            // Each entry's Size must equal the bytes later written to it: Content uses
            // content.Length, Meta the encrypted buffer length, and Header the header byte count.
            TarHeader header1 = new TarHeader()
            {
                UserName = "sybeLix Server",
                GroupName = "None",
                Name = "Content",
                Size = content.Length
            };

            TarEntry tarEntry = new TarEntry(
                header1);

            header1.Name = "Meta";
            header1.Size = encBuff.Length;

            TarEntry tarEntry2 = new TarEntry(
                header1);

            header1.Name = "Header";
            header1.Size = headerBuffer.Length;

            TarEntry tarEntry3 = new TarEntry(
                header1);

            #region TarWrite

            FileStream fs = new FileStream(
                outPath,
                FileMode.Create,
                FileAccess.Write);

            TarOutputStream tos = new TarOutputStream(fs);

            tos.PutNextEntry(tarEntry3);
            tos.Write(headerBuffer, 0, headerBuffer.Length);
                tos.CloseEntry();

            tos.PutNextEntry(tarEntry2);
            tos.Write(encBuff, 0, encBuff.Length);
                tos.CloseEntry();

            tos.PutNextEntry(tarEntry);

            long contentStreamPosition = 0;
            
            long streamLength = content.Length;
            int bufferSize = 48000;
            byte[] buffer = new byte[bufferSize];
            int readLength;

            // Rewinds seekable content so the whole stream is copied. A non-seekable stream is
            // copied from wherever it stands.
            if (content.CanSeek && content.Position != 0)
                content.Position = 0;

            // Copies in 48000-byte chunks until exactly content.Length bytes have been written,
            // which is the size declared for the Content entry.
            while (contentStreamPosition < streamLength)
            {
                readLength = content.Read(buffer, 0, bufferSize);
                tos.Write(buffer, 0, readLength);
                contentStreamPosition += readLength;

            }

            tos.CloseEntry();
            // Closing the tar stream writes the archive trailer; the file stream is closed after
            // it.
            tos.Close();
            fs.Close();

            #endregion

        }

        /// <summary>
        /// Reads an archive into a document. The Header entry is parsed, its KeyVersion picks the
        /// AES key and IV used to decrypt Meta, and Content is copied still encrypted. Content over
        /// 15 MiB is kept in a temp file, so the caller must call DeleteTempFile when done.
        /// </summary>
        public static aldenoDocument ReadAldenoFile(
            int instancePort,
            string filePath)
        {
            aldenoDocument aldenoDocument = new aldenoDocument();
            aldenoDocument.FilePath = filePath;

            TarInputStream f = new TarInputStream(new FileStream(filePath, FileMode.Open, FileAccess.Read));

            // The first entry is the Header. CopyStream reads only to the end of the current tar
            // entry.
            TarEntry entry = f.GetNextEntry();

            MemoryStream HeaderBuffer = new MemoryStream();
            CopyStream(f, HeaderBuffer);
            byte[] hTemp = HeaderBuffer.ToArray();
            HeaderBuffer.Close();

            aldenoDocument.header = new aldenoArchiveHeader(BytesToString(hTemp));

            ICryptoTransform aldenoTransform =
                new AesCryptoServiceProvider().CreateDecryptor(
                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetKeyArray(
                        aldenoDocument.CrptoVersion),

                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetIVArray(
                        aldenoDocument.CrptoVersion));

            entry = f.GetNextEntry();

            MemoryStream mBuffer = new MemoryStream();
            CopyStream(f, mBuffer);

            MemoryStream dcTemp = new MemoryStream();
            try
            {
                // mBuffer is typed MemoryStream, so this call picks the MemoryStream overload,
                // which decrypts the whole buffer in one pass and closes dcTemp. A failure is only
                // logged, and meta is then built from whatever bytes dcTemp holds.
                DecriptFile(mBuffer, dcTemp, aldenoTransform);
            }
            catch (Exception)
            {
                weldeRel.Util.DebugLogger.WriteLine("aldenoDocument.cs", string.Format("Failed to decrypt the meta data for file {0} most likley because of cryptogeryf key mis match", filePath));
            }
            // ToArray still works on a closed MemoryStream, so the decrypted bytes remain
            // available after the overload has closed dcTemp.
            byte[] ctTemp = dcTemp.ToArray();
            mBuffer.Close();
            dcTemp.Close();
            aldenoDocument.meta = new aldenoArchiveMeta(BytesToString(ctTemp));



            entry = f.GetNextEntry();

            // This is the size of the stored Content entry, meaning the encrypted byte count, and
            // it is what gets compared with the 15 MiB limit.
            long decryptedSize = entry.TarHeader.Size;

            bool showCacheToDiskPromt = decryptedSize > MaxBufferedFileSizeInBytes;
            if (showCacheToDiskPromt)
            {
                // The temp name is the current tick count in hex with a .tmp suffix, placed in the
                // working temp location.
                string tempPath = Path.Combine(weldeRel.Ext.DirectoryExt.GetWorkingTempLocation(), DateTime.Now.Ticks.ToString("X") + ".tmp");
                FileStream dFs = File.Open(tempPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                CopyStream(f, dFs);

                // The FileStream stays open as the document's content. DeleteTempFile closes it
                // and deletes the file.
                aldenoDocument.cryptContent = dFs;
                aldenoDocument.TempFilePath = tempPath;
            }
            else
            {
                aldenoDocument.cryptContent = new MemoryStream();
                CopyStream(f, aldenoDocument.cryptContent);
            }

            // Every entry has been buffered before this point, so the document no longer needs the
            // archive stream.
            f.Close();

            return aldenoDocument;
        }

        /// <summary>
        /// Same steps as ReadAldenoFile, but stops after Meta, so the content is never read.
        /// </summary>
        public static aldenoArchiveMeta GetAldenoMeta(int instancePort, string filePath)
        {
            TarInputStream f = new TarInputStream(new FileStream(filePath, FileMode.Open, FileAccess.Read));

            TarEntry entry = f.GetNextEntry();

            MemoryStream HeaderBuffer = new MemoryStream();
            CopyStream(f, HeaderBuffer);
            byte[] hTemp = HeaderBuffer.ToArray();
            HeaderBuffer.Close();

            aldenoArchiveHeader header = new aldenoArchiveHeader(BytesToString(hTemp));

            ICryptoTransform aldenoTransform =
                new AesCryptoServiceProvider().CreateDecryptor(
                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetKeyArray(
                        header.KeyVersion),

                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetIVArray(
                        header.KeyVersion));
            entry = f.GetNextEntry();

            MemoryStream mBuffer = new MemoryStream();
            CopyStream(f, mBuffer);

            MemoryStream dcTemp = new MemoryStream();
            try
            {
                // As in ReadAldenoFile, the MemoryStream overload is chosen here. On failure, meta
                // is built from whatever dcTemp holds.
                DecriptFile(mBuffer, dcTemp, aldenoTransform);
            }
            catch (Exception)
            {
                weldeRel.Util.DebugLogger.WriteLine("aldenoDocument.cs", string.Format("Failed to decrypt the meta data for file {0} most likley because of cryptogeryf key mis match", filePath));
            }
            byte[] ctTemp = dcTemp.ToArray();
            mBuffer.Close();
            dcTemp.Close();
            aldenoArchiveMeta meta = new aldenoArchiveMeta(BytesToString(ctTemp));

            // The Content entry is never reached, so even large archives cost only the Header and
            // Meta reads.
            f.Close();

            return meta;
        }

        /// <summary>
        /// Decrypts the content into a system temp file and renames it to carry the extension of
        /// the name in meta. Returns two paths: the target path beside inPath under the original
        /// name, and the decrypted temp file. Example: d\a_pdf.aldeno with Name a.pdf gives
        /// [d\a.pdf, &lt;temp&gt;.pdf]. Nothing is moved to the first path here.
        /// </summary>
        public static string[] GetALDENOContent(int instancePort, string inPath)
        {
            aldenoDocument aldenoDoc = ReadAldenoFile(instancePort,inPath);
            string tempPath = TransformFile(
                instancePort,
                aldenoDoc.Content,
                new DesiredTransformFunc(DecriptFile),
                aldenoDoc.CrptoVersion);

            string extPath = (tempPath + Path.GetExtension(aldenoDoc.Name));
            File.Move(tempPath, extPath);

            string outPath = Path.Combine(
                Path.GetDirectoryName(inPath),
                Path.GetFileName(aldenoDoc.Name));

            // Removes the read cache used for large content. The decrypted copy at extPath stays
            // for the caller.
            aldenoDoc.DeleteTempFile();

            return new string[] { outPath, extPath };

        }

        /// <summary>
        /// Reads past the Header and Meta entries and returns the tar stream itself, positioned at
        /// the start of the Content entry. streamLength receives that entry's stored size. The
        /// caller reads the still-encrypted content from the returned stream and must close it.
        /// </summary>
        public static Stream GetContentStream(
            int instancePort,
            string filePath,
            ref long streamLength)
        {
            aldenoDocument aldenoDocument = new aldenoDocument();
            aldenoDocument.FilePath = filePath;

            TarInputStream f = new TarInputStream(new FileStream(filePath, FileMode.Open, FileAccess.Read));

            TarEntry entry = f.GetNextEntry();

            MemoryStream streamBuffer = new MemoryStream();
            CopyStream(f, streamBuffer);
            byte[] hTemp = streamBuffer.ToArray();
            streamBuffer.Close();

            aldenoDocument.header = new aldenoArchiveHeader(BytesToString(hTemp));

            ICryptoTransform aldenoTransform =
                new AesCryptoServiceProvider().CreateDecryptor(
                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetKeyArray(
                        aldenoDocument.CrptoVersion),

                    weldeRel.Settings.ServerSettings.GetInstance(instancePort).GetIVArray(
                        aldenoDocument.CrptoVersion));

            entry = f.GetNextEntry();

            MemoryStream cs = new MemoryStream();
            CopyStream(f, cs);

            MemoryStream dcTemp = new MemoryStream();
            try
            {
                DecriptFile(cs, dcTemp, aldenoTransform);
            }
            catch (Exception)
            {
                weldeRel.Util.DebugLogger.WriteLine("aldenoDocument.cs", string.Format("Failed to decrypt the meta data for file {0} most likley because of cryptogeryf key mis match", filePath));
            }
            byte[] ctTemp = dcTemp.ToArray();
            cs.Close();
            dcTemp.Close();
            aldenoDocument.meta = new aldenoArchiveMeta(BytesToString(ctTemp));

            entry = f.GetNextEntry();
            streamLength = entry.TarHeader.Size;

            return f;
        }

        public static void DecryptForExport(int instancePort, string aldenoPath, string outPath)
        {
            DecryptForExport(instancePort, aldenoPath, outPath, true);
        }

        /// <summary>
        /// Decrypts an archive's content to a temp file, then moves it to its destination. Example:
        /// with appendRealName true, outPath x\out.bin and meta Name a.pdf, the file lands at
        /// x\a.pdf; with false it lands at outPath. File.Move throws if the destination already
        /// exists.
        /// </summary>
        public static void DecryptForExport(int instancePort, string aldenoPath, string outPath, bool appendRealName)
        {
            aldenoDocument aldenoDoc = ReadAldenoFile(instancePort, aldenoPath);
            string tempPath = TransformFile(
                instancePort,
                aldenoDoc.Content,
                new DesiredTransformFunc(DecriptFile),
                aldenoDoc.CrptoVersion);

            string desiredPath = appendRealName ? 
                Path.Combine(
                Path.GetDirectoryName(outPath),
                Path.GetFileName(aldenoDoc.Name)) : outPath;

            // The read cache is released before the move. The decrypted copy is a separate temp
            // file and is unaffected.
            aldenoDoc.DeleteTempFile();

            File.Move(tempPath, desiredPath);
        }

        public static string GenerateAldenoFilePath(string normalPath)
        {
            // Dots become underscores so the original extension survives inside the name, for
            // example "a.pdf" becomes "a_pdf.aldeno".
            string fileName = Path.GetFileName(normalPath).Replace('.', '_');

            return Path.Combine(Path.GetDirectoryName(normalPath), fileName) + aldenoExt;
        }

        /// <summary>
        /// Decodes as UTF-8. It is used for both the Header bytes and the decrypted Meta bytes.
        /// </summary>
        static string BytesToString(byte[] inbytes)
        {
            return Encoding.UTF8.GetString(inbytes);
        }

        /// <summary>
        /// Copies in 32 KiB chunks until Read returns 0. On a TarInputStream that is the end of the
        /// current entry, which is how each entry gets buffered separately.
        /// </summary>
        static void CopyStream(Stream inp, Stream outp)
        {
            byte[] buffer = new byte[32 * 1024];
            int read = inp.Read(buffer, 0, buffer.Length);
            while (read > 0)
            {
                outp.Write(buffer, 0, read);
                read = inp.Read(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Acts only when the content was cached to disk on read. It closes the content stream
        /// first so the file can be deleted, and ignores any error.
        /// </summary>
        public void DeleteTempFile()
        {
            if (!string.IsNullOrEmpty(TempFilePath))
            {
                try
                {
                    if (cryptContent != null)
                        cryptContent.Close();
                    if(File.Exists(TempFilePath))
                        File.Delete(TempFilePath);
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Encrypts with the settings' GetKey and GetIV, not with a key chosen by version.
        /// cacheToDisk picks a temp file over memory for the result.
        /// </summary>
        public static Stream GetEncryptedStream(
            int instancePort, Stream sourceStream, bool cacheToDisk)
        {
            var serverSettings = weldeRel.Settings.ServerSettings.GetInstance(instancePort);
            return GetCryptoStream(sourceStream,
                new AesCryptoServiceProvider().CreateEncryptor(
                    serverSettings.GetKey,
                    serverSettings.GetIV), cacheToDisk);
        }

        /// <summary>
        /// Decrypting counterpart of GetEncryptedStream, using the same key, IV and caching choice.
        /// </summary>
        public static Stream GetDecryptedStream(
            int instancePort, Stream sourceStream, bool cacheToDisk)
        {
            var serverSettings = weldeRel.Settings.ServerSettings.GetInstance(instancePort);
            return GetCryptoStream(sourceStream,
                new AesCryptoServiceProvider().CreateDecryptor(
                    serverSettings.GetKey,
                    serverSettings.GetIV), cacheToDisk);
        }

        /// <summary>
        /// Runs the whole source through the transform and returns the result rewound to position
        /// 0, held either in memory or in a temp file named by hex ticks. The caller owns the
        /// returned stream and must close it, and must also delete the file in the disk case.
        /// </summary>
        private static Stream GetCryptoStream(Stream sourceStream, ICryptoTransform cTransform, bool cacheToDisk)
        {
            Stream outStream = null;
            string cachePath = String.Empty;
            if (cacheToDisk)
            {
                outStream = File.Open(Path.Combine(
                    weldeRel.Ext.DirectoryExt.GetWorkingTempLocation(),
                    DateTime.Now.Ticks.ToString("X") + ".tmp"),
                    FileMode.OpenOrCreate, FileAccess.ReadWrite);
            }
            else
            {
                outStream = new MemoryStream();
            }

            if (outStream != null)
            {
                // Disposing the CryptoStream also closes sourceStream, so callers need not close
                // the source. Reading to the end lets the transform emit its final padded block.
                using (CryptoStream codecStream = new CryptoStream(sourceStream, cTransform, CryptoStreamMode.Read))
                {
                    int readLength = 0;
                    int bufferSize = 65000;
                    byte[] buffer = new byte[bufferSize];
                    do
                    {
                        readLength = codecStream.Read(buffer, 0, bufferSize);
                        outStream.Write(buffer, 0, readLength);
                    } while (readLength > 0);

                }

            }

            outStream.Position = 0;

            return outStream;
        }

        /// <summary>
        /// Transforms the whole array in one pass and writes the result to outFile. The writer is
        /// flushed but not closed, so outFile stays open for the caller.
        /// </summary>
        public static void EncriptFile(byte[] inFileContent, Stream outFile, ICryptoTransform cTransform)
        {
            BinaryWriter bw = new BinaryWriter(outFile);

            byte[] final;
            try
            {
                final = Transform(inFileContent, cTransform);
            }
            catch (Exception)
            {
                throw;
            }

            bw.Write(final, 0, final.Length);
            bw.Flush();

        }

        

        /// <summary>
        /// Encrypts buffer with the instance's GetKey and GetIV. The returned stream is positioned
        /// after the written bytes, so a reader must rewind it first.
        /// </summary>
        public static MemoryStream EncryptBuffer(
            int instancePort, byte[] buffer)
        {
            var serverSettings = weldeRel.Settings.ServerSettings.GetInstance(instancePort);

            ICryptoTransform cryptor = new AesCryptoServiceProvider().
                CreateEncryptor(serverSettings.GetKey, serverSettings.GetIV);

            MemoryStream outStream = new MemoryStream();
            EncriptFile(buffer, outStream, cryptor);

            return outStream;
        }

        /// <summary>
        /// Matches DesiredTransformFunc. cryptKey selects the key version whose key and IV build
        /// the decryptor passed to the Stream overload.
        /// </summary>
        public static void DecriptFile(int instancePort, Stream inContent, Stream outContent, int cryptKey)
        {
            var serverSettings = weldeRel.Settings.ServerSettings.GetInstance(instancePort);

            ICryptoTransform cTransform = new AesCryptoServiceProvider().
                CreateDecryptor(
                serverSettings.GetKeyArray(cryptKey),
                serverSettings.GetIVArray(cryptKey));

            DecriptFile(inContent, outContent, cTransform);
        }

        private const int arraySizeLimit = 1048576;
        /// <summary>
        /// Decrypts in 1 MiB chunks through a CryptoStream into a scratch MemoryStream, copying
        /// each chunk's output to outContent and then emptying the scratch buffer. Lengths come
        /// from inContent.Length, so input must start at position 0, which the Content getter
        /// ensures. An empty input is only closed.
        /// </summary>
        public static void DecriptFile(Stream inContent, Stream outContent, ICryptoTransform cTransform)
        {
            if (inContent.Length > 0)
            {
                BinaryReader Reader = new BinaryReader(inContent);
                BinaryWriter os = new BinaryWriter(outContent);

                long contenLength = inContent.Length;
                long contentPosition = 0;

                bool isFin = false;

                byte[] inbyte = new byte[arraySizeLimit];
                MemoryStream ms = new MemoryStream(arraySizeLimit);

                CryptoStream decrypStream = new CryptoStream(
                    ms, cTransform, CryptoStreamMode.Write);

                while (contentPosition < contenLength)
                {
                    // A chunk is the last one when at most 1 MiB remains. Example: a 2.5 MiB input
                    // leaves 2.5, 1.5 and 0.5 MiB at the three passes, so only the third pass
                    // flushes the final block.
                    if ((inContent.Length - contentPosition) <= arraySizeLimit)
                    {
                        isFin = true;
                    }

                    int readLength = Reader.Read(inbyte, 0, arraySizeLimit);

                    decrypStream.Write(inbyte, 0, readLength);

                    try
                    {
                        // FlushFinalBlock removes the padding. A padding or key error is logged,
                        // and the loop goes on with whatever output was produced.
                        if (isFin)
                            decrypStream.FlushFinalBlock();
                    }
                    catch (CryptographicException ex)
                    {
                        weldeRel.Util.DebugLogger.WriteException(ex);
                    }

                    byte[] outbyte = ms.ToArray();

                    os.Write(outbyte, 0, outbyte.Length);

                    contentPosition += arraySizeLimit;

                    // Emptying the scratch stream keeps each pass from copying earlier output a
                    // second time.
                    ms.SetLength(0);
                }

                decrypStream.Close();
                ms.Close();
                // Closing the reader also closes inContent. outContent stays open for the caller.
                Reader.Close();
            }
            else
            {
                inContent.Close();
            }
        }

        /// <summary>
        /// Chosen over the Stream overload whenever the argument is typed MemoryStream. It decrypts
        /// the whole buffer from ToArray regardless of the stream's position, and closes outContent
        /// when done.
        /// </summary>
        public static void DecriptFile(MemoryStream inContent, Stream outContent, ICryptoTransform cTransform)
        {
            
            BinaryWriter os = new BinaryWriter(outContent);
            
            byte[] decrypted = Transform(inContent.ToArray(),cTransform);
            os.Write(decrypted,0, decrypted.Length);

            os.Flush();
            os.Close();
        }

        /// <summary>
        /// Runs inBytes through the transform in one pass and returns the output. A
        /// CryptographicException from the final block is logged rather than thrown, so the
        /// returned bytes may then be incomplete.
        /// </summary>
        public static byte[] Transform(byte[] inBytes, ICryptoTransform cTransform)
        {
            MemoryStream mStream = new MemoryStream();
            CryptoStream encrypStream = new CryptoStream(mStream, cTransform, CryptoStreamMode.Write);
            encrypStream.Write(inBytes, 0, inBytes.Length);
            try
            {
                encrypStream.FlushFinalBlock();
            }
            catch (CryptographicException ex)
            {
                weldeRel.Util.DebugLogger.WriteException(ex);
            }
            mStream.Position = 0;
            byte[] transformedBytes = mStream.ToArray();
            mStream.Close();
            encrypStream.Close();

            return transformedBytes;
        }

        /// <summary>
        /// Creates a randomly named file in the system temp folder, lets dFunc write the
        /// transformed stream into it, and returns its path. The caller owns that file and must
        /// move or delete it.
        /// </summary>
        public static string TransformFile(
            int instancePort,
            Stream inFile,
            DesiredTransformFunc dFunc,
            int fileCrypt)
        {
            string tempPath = Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());

            FileStream fs = File.OpenWrite(tempPath);
            dFunc(
                instancePort,
                inFile,
                fs, 
                fileCrypt);

            fs.Close();
            return tempPath.ToString();
        }

        public static string ComputeSHA1Hash(string fileName)
        {
            return ComputeHash(fileName, new SHA1CryptoServiceProvider());
        }

        /// <summary>
        /// Returns the digest as uppercase hex with BitConverter's dashes removed, so 0A-1B-…
        /// becomes 0A1B…. For SHA-1 that is 40 characters.
        /// </summary>
        public static string ComputeHash(string fileName, HashAlgorithm hashAlgorithm)
        {
            FileStream fs = File.OpenRead(fileName);
            try
            {
                return BitConverter.ToString(hashAlgorithm.ComputeHash(fs)).Replace("-", string.Empty);
            }
            finally
            {
                fs.Close();
            }
        }
    }
}
