using System;
using System.IO;
using weldeRel.Data;

namespace weldeRel.Util
{
    /// <summary>
    /// Progress of a ProgressStream: how far it has been read (or written) and its full length.
    /// </summary>
    public class ProgressStreamReportEventArgs : EventArgs
    {
        public ProgressStreamReportEventArgs(long bytesMoved, long streamLength, long streamPosition)
        {
            BytesMoved = bytesMoved;
            StreamLength = streamLength;
            StreamPosition = streamPosition;
        }

        /// <summary>
        /// Bytes moved by the read or write that raised the event.
        /// </summary>
        public long BytesMoved { get; private set; }

        public long StreamLength { get; private set; }

        public long StreamPosition { get; private set; }
    }

    /// <summary>
    /// Wraps a stream that is uploaded or downloaded and raises BytesRead (or BytesWritten) after
    /// each chunk, so the file move bar can show progress. Doc is the file the stream carries.
    /// </summary>
    public class ProgressStream : Stream
    {
        private readonly Stream innerStream;

        public ProgressStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            innerStream = stream;
        }

        public event ProgressStreamReportDelegate BytesRead;

        public event ProgressStreamReportDelegate BytesWritten;

        public AldenoFile Doc { get; set; }

        public override bool CanRead
        {
            get { return innerStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return innerStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return innerStream.CanWrite; }
        }

        public override long Length
        {
            get { return innerStream.Length; }
        }

        public override long Position
        {
            get { return innerStream.Position; }
            set { innerStream.Position = value; }
        }

        public override void Flush()
        {
            innerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = innerStream.Read(buffer, offset, count);
            Report(BytesRead, read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            innerStream.Write(buffer, offset, count);
            Report(BytesWritten, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return innerStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            innerStream.SetLength(value);
        }

        public override void Close()
        {
            innerStream.Close();
            base.Close();
        }

        private void Report(ProgressStreamReportDelegate handler, long bytesMoved)
        {
            if (handler != null)
            {
                // A stream that cannot seek has no length or position to report.
                long length = innerStream.CanSeek ? innerStream.Length : -1;
                long position = innerStream.CanSeek ? innerStream.Position : -1;
                handler(this, new ProgressStreamReportEventArgs(bytesMoved, length, position));
            }
        }
    }
}
