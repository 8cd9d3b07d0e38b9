/*
 * Data contract that carries a login's result status and the user ID back to the caller.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace weldeRel.Data
{
    [DataContract(Name = "LogInResult", Namespace = "ServerTasks")]
    public class LogInResult
    {
        [DataMember]
        public Commands.LogInResultStatus Result { get; set; }


        [DataMember]
        public long UserID { get; set; }
    }
}
