/*
 * Names a search profile and holds its list of AldenoAttribute entries, exchanged as a ServerTasks
 * data contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using weldeRel.Data.Profiling;

namespace weldeRel.Data
{
    [DataContract(Name = "AldenoSearchProfile", Namespace = "ServerTasks")]
    public class AldenoSearchProfile
    {
        [DataMember]
        public long ProfileID { get; set; }
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public List<AldenoAttribute> Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        /// <summary>
        /// The backing list starts empty, so Attributes is non-null on a fresh instance until a
        /// caller assigns null.
        /// </summary>
        [DataMember]
        private List<AldenoAttribute> attributes = new List<AldenoAttribute>();

        public AldenoSearchProfile()
        {
            ProfileID = -1;
            DisplayName = String.Empty;
        }

        /// <summary>
        /// Returns DisplayName, so the profile shows by its name wherever it is formatted as text.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
