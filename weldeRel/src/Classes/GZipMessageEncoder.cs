using System;
using System.IO;
using System.IO.Compression;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;

namespace weldeRel.Classes
{
    /// <summary>
    /// A message encoder that gzips what an inner encoder writes, and gunzips before the inner
    /// encoder reads. Both ends of a binding must use it.
    /// </summary>
    internal class GZipMessageEncoderFactory : MessageEncoderFactory
    {
        private readonly MessageEncoder _encoder;

        public GZipMessageEncoderFactory(MessageEncoderFactory innerFactory)
        {
            if (innerFactory == null)
                throw new ArgumentNullException("innerFactory");
            _encoder = new GZipMessageEncoder(innerFactory.Encoder);
        }

        public override MessageEncoder Encoder
        {
            get { return _encoder; }
        }

        public override MessageVersion MessageVersion
        {
            get { return _encoder.MessageVersion; }
        }

        private class GZipMessageEncoder : MessageEncoder
        {
            private const string GZipContentType = "application/x-gzip";

            private readonly MessageEncoder _inner;

            internal GZipMessageEncoder(MessageEncoder inner)
            {
                _inner = inner;
            }

            public override string ContentType
            {
                get { return GZipContentType; }
            }

            public override string MediaType
            {
                get { return GZipContentType; }
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
            }

            public override bool IsContentTypeSupported(string contentType)
            {
                return contentType != null && contentType.StartsWith(GZipContentType, StringComparison.OrdinalIgnoreCase);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                ArraySegment<byte> plain = Decompress(buffer, bufferManager);
                Message message = _inner.ReadMessage(plain, bufferManager);
                message.Properties.Encoder = this;
                return message;
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                Stream plain = new GZipStream(stream, CompressionMode.Decompress, false);
                return _inner.ReadMessage(plain, maxSizeOfHeaders);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                ArraySegment<byte> plain = _inner.WriteMessage(message, maxMessageSize, bufferManager, 0);
                return Compress(plain, bufferManager, messageOffset);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    _inner.WriteMessage(message, gzip);
                }
                stream.Flush();
            }

            private static ArraySegment<byte> Compress(ArraySegment<byte> buffer, BufferManager bufferManager, int messageOffset)
            {
                byte[] compressed;
                using (MemoryStream memory = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress, true))
                    {
                        gzip.Write(buffer.Array, buffer.Offset, buffer.Count);
                    }
                    compressed = memory.ToArray();
                }
                bufferManager.ReturnBuffer(buffer.Array);

                byte[] result = bufferManager.TakeBuffer(compressed.Length + messageOffset);
                Array.Copy(compressed, 0, result, messageOffset, compressed.Length);
                return new ArraySegment<byte>(result, messageOffset, compressed.Length);
            }

            private static ArraySegment<byte> Decompress(ArraySegment<byte> buffer, BufferManager bufferManager)
            {
                byte[] plain;
                using (MemoryStream memory = new MemoryStream(buffer.Array, buffer.Offset, buffer.Count))
                using (GZipStream gzip = new GZipStream(memory, CompressionMode.Decompress))
                using (MemoryStream output = new MemoryStream())
                {
                    gzip.CopyTo(output);
                    plain = output.ToArray();
                }
                bufferManager.ReturnBuffer(buffer.Array);

                byte[] result = bufferManager.TakeBuffer(plain.Length);
                Array.Copy(plain, 0, result, 0, plain.Length);
                return new ArraySegment<byte>(result, 0, plain.Length);
            }
        }
    }

    /// <summary>
    /// Binding element for the gzip encoder; it wraps another message encoding (binary by
    /// default) and announces itself in policy under the names of GZipMessageEncodingPolicyConstants.
    /// </summary>
    public sealed class GZipMessageEncodingBindingElement : MessageEncodingBindingElement, IPolicyExportExtension
    {
        private MessageEncodingBindingElement _innerBindingElement;

        public GZipMessageEncodingBindingElement()
            : this(new BinaryMessageEncodingBindingElement())
        {
        }

        public GZipMessageEncodingBindingElement(MessageEncodingBindingElement messageEncoderBindingElement)
        {
            _innerBindingElement = messageEncoderBindingElement;
        }

        public MessageEncodingBindingElement InnerMessageEncodingBindingElement
        {
            get { return _innerBindingElement; }
            set { _innerBindingElement = value; }
        }

        public override MessageVersion MessageVersion
        {
            get { return _innerBindingElement.MessageVersion; }
            set { _innerBindingElement.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new GZipMessageEncoderFactory(_innerBindingElement.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            return new GZipMessageEncodingBindingElement((MessageEncodingBindingElement)_innerBindingElement.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            if (typeof(T) == typeof(XmlDictionaryReaderQuotas))
            {
                return _innerBindingElement.GetProperty<T>(context);
            }
            return base.GetProperty<T>(context);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelFactory<TChannel>();
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            context.BindingParameters.Add(this);
            return context.CanBuildInnerChannelListener<TChannel>();
        }

        void IPolicyExportExtension.ExportPolicy(MetadataExporter exporter, PolicyConversionContext policyContext)
        {
            if (policyContext == null)
                throw new ArgumentNullException("policyContext");
            XmlDocument document = new XmlDocument();
            policyContext.GetBindingAssertions().Add(document.CreateElement(
                GZipMessageEncodingPolicyConstants.GZipEncodingPrefix,
                GZipMessageEncodingPolicyConstants.GZipEncodingName,
                GZipMessageEncodingPolicyConstants.GZipEncodingNamespace));
        }
    }
}
