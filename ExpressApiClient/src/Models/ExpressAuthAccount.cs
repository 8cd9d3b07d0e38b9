/*
 * Wraps one ExpressAccount and a list of them; either stays null when absent from the data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressAuthAccount
    {
        [DataMember]
        public ExpressAccount authAccount { get; set; }

        [DataMember]
        public List<ExpressAccount> authAccounts { get; set; }
    }
}
