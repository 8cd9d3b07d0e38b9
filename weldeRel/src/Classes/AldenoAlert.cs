/*
 * A serializable record of an alert on a document, with an id, a date, an XML properties string
 * and a finished flag. The constructor sets starting values so a new instance is usable before it
 * is filled in.
 */
using System.Runtime.Serialization;
using System;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoAlert", Namespace = "ServerTasks")]
    public class AldenoAlert
    {
        #region DataMembers

        [DataMember]
        public Int64 Id { get; set; }
        [DataMember]
        public Int64 DocID { get; set; }
		[DataMember]
		public DateTime Date { get; set; }
		[DataMember]
		public string PropertiesXML { get; set; }
		[DataMember]
		public bool IsFinished { get; set; }

		#endregion DataMembers

		#region Initializers

		public AldenoAlert()
		{
			Id = -1;
			DocID = -1;
			PropertiesXML = string.Empty;
			// DateTime.Now gives local time, not UTC.
			Date = DateTime.Now;
			IsFinished = false;
		}

		#endregion Initializers

	}
}
