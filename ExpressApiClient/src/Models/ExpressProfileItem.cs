/*
 * Data contract for one profile field: name, Int32 type, string value and required flag. It also
 * holds join and value ids, an include flag, and an optional position and account id.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressProfileItem
    {
        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public Int32 type { get; set; }

        [DataMember]
        public string value { get; set; }

        [DataMember]
        public Boolean required { get; set; }

        [DataMember]
        public Int64 joinID { get; set; }

        [DataMember]
        public Int64 valueID { get; set; }

        [DataMember]
        public Boolean include { get; set; }

        [DataMember]
        public Int64? position { get; set; }

        [DataMember]
        public Int64? accountID { get; set; }
    }
}
