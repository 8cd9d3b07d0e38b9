using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using weldeRel.Settings;

namespace weldeRel.Classes
{
    /// <summary>
    /// Builds the binding the client and the server talk over: net.tcp, streamed (files travel as
    /// stream bodies), binary messages compressed by gzip, and TLS with the server's
    /// "AldenoServer" certificate (the DNS identity the client expects). Sizes come from
    /// aldenoSettings.
    /// Under Mono (which runs the non-WPF code and the stand-in server here) the net.tcp framing
    /// knows only the built-in encoders, has no TLS upgrade and drops a streamed connection after
    /// its first call, so there both ends use plain binary messages, buffered, without TLS.
    /// </summary>
    public static class AldenoBindingFactory
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        public static Binding CreateCustomEncryptionBinding()
        {
            var encoding = new BinaryMessageEncodingBindingElement();
            SetMaxQuotas(encoding.ReaderQuotas);

            var transport = new TcpTransportBindingElement
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = aldenoSettings.MaxRecieveMessageSize,
                MaxBufferPoolSize = aldenoSettings.MaxBufferPoolSize,
                MaxBufferSize = aldenoSettings.MaxBufferSize,
                ConnectionBufferSize = aldenoSettings.ConnectionBufferSize,
                ListenBacklog = aldenoSettings.maxConnections,
                MaxPendingConnections = aldenoSettings.maxConnections,
            };
            transport.ConnectionPoolSettings.MaxOutboundConnectionsPerEndpoint = aldenoSettings.MaxOutboundConnectionsPerEndpoint;

            var binding = new CustomBinding();
            if (IsMono)
            {
                transport.TransferMode = TransferMode.Buffered;
                transport.MaxBufferSize = aldenoSettings.MaxRecieveMessageSize;
                binding.Elements.Add(encoding);
            }
            else
            {
                binding.Elements.Add(new SslStreamSecurityBindingElement());
                binding.Elements.Add(new GZipMessageEncodingBindingElement(encoding));
            }
            binding.Elements.Add(transport);

            binding.OpenTimeout = TimeSpan.FromMinutes(1);
            binding.CloseTimeout = TimeSpan.FromMinutes(1);
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            return binding;
        }

        private static void SetMaxQuotas(XmlDictionaryReaderQuotas quotas)
        {
            quotas.MaxArrayLength = int.MaxValue;
            quotas.MaxBytesPerRead = int.MaxValue;
            quotas.MaxDepth = 64;
            quotas.MaxNameTableCharCount = int.MaxValue;
            quotas.MaxStringContentLength = aldenoSettings.MaxStringContentLength;
        }
    }
}
