using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.AldenoTool
{
    /// <summary>
    /// A server registered to an account (IAldenoService.GetServers).
    /// </summary>
    [DataContract(Name = "AldenoServerRegistration", Namespace = "http://tempuri.org/")]
    public class AldenoServerRegistration
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public int Port { get; set; }

        [DataMember]
        public string RegistrationKey { get; set; }

        [DataMember]
        public System.Collections.Generic.List<string> FeatureKeys { get; set; }
    }
}
