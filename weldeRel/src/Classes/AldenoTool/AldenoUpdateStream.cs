using System;
using System.IO;
using System.ServiceModel;

namespace weldeRel.Classes.AldenoTool
{
    /// <summary>
    /// Asks for the update package of a version (IAldenoService.GetLatestUpdate).
    /// </summary>
    [MessageContract]
    public class AldenoUpdateRequest
    {
        [MessageBodyMember(Order = 1)]
        public string RegistrationKey { get; set; }

        [MessageBodyMember(Order = 2)]
        public string Language { get; set; }

        [MessageBodyMember(Order = 3)]
        public string Version { get; set; }
    }

    /// <summary>
    /// The update package: its name and length as headers, its contents as the streamed body.
    /// </summary>
    [MessageContract]
    public class AldenoUpdateStream : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public long Length { get; set; }

        [MessageBodyMember(Order = 1)]
        public Stream Stream { get; set; }

        public void Dispose()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
        }
    }
}
