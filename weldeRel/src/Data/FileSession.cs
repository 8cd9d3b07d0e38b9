/*
 * Data contract pairing a document ID with the user session that holds it. Only DocID and User are
 * serialized; the name, address and port members read through to that session, and setting the
 * port writes to it.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace weldeRel.Data
{
    [DataContract(Name = "FileSession", Namespace = "ServerTasks")]
    public class FileSession : ICloneable
    {
        [DataMember]
        public long DocID { get; set; }

        [DataMember]
        public UserSession User
        {
            get { return _user; }
            set { _user = value; }
        }

        [Obfuscation(Exclude=true)]
        public string UserName
        {
            get { return _user.Name; }
        }

        [Obfuscation(Exclude = true)]
        public string UserIPAddress
        {
            get { return _user.IPAddress; }
        }

        private UserSession _user;

        public int UserPort
        {
            get { return _user.Port; }
            set { _user.Port = value; }
        }

        /// <summary>
        /// user must not be null, because its Port is read here.
        /// </summary>
        public FileSession(long docID, UserSession user)
        {
            this.DocID = docID;
            this._user = user;
            this.UserPort = user.Port;
        }

        #region ICloneable Members

        /// <summary>
        /// The copy is built from _user.Clone(), not from the same UserSession reference.
        /// </summary>
        public object Clone()
        {
            return new FileSession(DocID, (UserSession)_user.Clone());
        }

        #endregion
    }
}
