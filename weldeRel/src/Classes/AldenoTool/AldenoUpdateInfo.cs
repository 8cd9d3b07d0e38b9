using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.AldenoTool
{
    /// <summary>
    /// The newest version offered for a registration key (IAldenoService.GetLatestVersion).
    /// </summary>
    [DataContract(Name = "AldenoUpdateInfo", Namespace = "http://tempuri.org/")]
    public class AldenoUpdateInfo
    {
        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime ReleaseDate { get; set; }

        [DataMember]
        public long SizeInBytes { get; set; }
    }
}
