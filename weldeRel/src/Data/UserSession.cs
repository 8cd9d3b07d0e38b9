/*
 * Describes one connected client session: a user's identity, inherited from AldenoUser, plus its
 * last address, port, application and last activity time. The four session fields are serialized
 * as data-contract members. Sessions can be compared loosely by name, address and application, or
 * strictly through Equals(object), and round-tripped through a flat XML string built by ToXML and
 * read by the string constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Reflection;

namespace weldeRel.Data
{
    [DataContract(Name="UserSession", Namespace="ServerTasks")]
    public class UserSession : AldenoUser
    {
        ///////////////////////
        /// DATA MEMBERS
        ///
        [DataMember] private string _lastIP;
        [DataMember] private DateTime _lastInteraction;
        [DataMember] private int _port;
        [DataMember] private string _application;
        ///
        /// DATA MEMBERS
        /////////////////////////

        [Obfuscation(Exclude=true)]
        public string IPAddress
        {
            get { return _lastIP; }
            set { _lastIP = value;}
        }

        [Obfuscation(Exclude=true)]
        public DateTime LastInteraction
        {
            get { return _lastInteraction; }
            set { _lastInteraction = value; }
        }

        [Obfuscation(Exclude=true)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        [Obfuscation(Exclude=true)]
        public string LastInteractionString
        {
            get { return _lastInteraction.ToString(); }
        }

        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }

        /// <summary>
        /// Concatenates name and address, for example "ops" and "host1" give "ops_host1". Both
        /// typed comparisons below rely on this key.
        /// </summary>
        public string Name_IP
        {
            get { return this.Name + "_" + _lastIP; }
        }

        /// <summary>
        /// Case-insensitive match on Name_IP and Application, ignoring LastInteraction. A null
        /// argument throws NullReferenceException. With a UserSession argument the compiler picks
        /// this overload rather than the stricter Equals(object).
        /// </summary>
        public bool Equals(UserSession suspect)
        {
            return (string.Compare(suspect.Name_IP, this.Name_IP, true) == 0 && string.Compare(suspect.Application, this.Application, true) == 0);
        }

        /// <summary>
        /// Like Equals(UserSession), but ignores Application, so the same user at the same address
        /// matches across applications.
        /// </summary>
        public bool EqualsIPAddress(UserSession suspect)
        {
            return (string.Compare(suspect.Name_IP, this.Name_IP, true) == 0);
        }

        /// <summary>
        /// Clones the current object
        /// </summary>
        /// <returns>A new object that duplicates the current UserSession object.</returns>
        public object Clone()
        {
            // The Groups reference is assigned directly, so the clone shares it with the original.
            return new UserSession(this.Port)
            {
                Name = this.Name,
                IPAddress = this.IPAddress,
                Application = this.Application,
                Groups = this.Groups,
                IsGroup = this.IsGroup,
                LastInteraction = this.LastInteraction,
                Password = this.Password,
                PasswordHash = this.PasswordHash,
                Ranking = this.Ranking,
                UserID = this.UserID
            };
        }

        /// <summary>
        /// Hashes only the base part, so sessions that differ only in address, time or application
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            UserSession us = obj as UserSession;
            if (us == null)
                return false;

            // Identity equality is left to the base class. The session fields are then compared
            // exactly: address and application case-sensitively, and LastInteraction to the tick.
            if (!base.Equals(obj))
                return false;

            if (us.IPAddress != this.IPAddress)
                return false;

            if (us.LastInteraction != this.LastInteraction)
                return false;

            if (!string.Equals(us.Application, this.Application, StringComparison.Ordinal))
                return false;

            return true;
        }

        public string ToXML()
        {
            XDocument xml = new XDocument();
            xml.Add(new XElement("UserSession"));
            xml.Root.Add(new XElement("Name", this.Name));
            xml.Root.Add(new XElement("IPAddress", this.IPAddress));
            xml.Root.Add(new XElement("Port", this.Port));
            xml.Root.Add(new XElement("Application", this.Application));
            xml.Root.Add(new XElement("IsGroup", this.IsGroup));
            // Stored as ticks so the constructor can rebuild the exact DateTime. DateTimeKind is
            // not kept, so the rebuilt value has Kind Unspecified.
            xml.Root.Add(new XElement("LastInteraction", this.LastInteraction.Ticks.ToString()));
            xml.Root.Add(new XElement("Password", this.Password));
            xml.Root.Add(new XElement("Ranking", this.Ranking));
            // PasswordHash and Groups are not written, so a session rebuilt from this XML has them
            // at their defaults.
            xml.Root.Add(new XElement("UserID", this.UserID));

            return xml.ToString();
        }

        /// <summary>
        /// Every element written by ToXML must be present: a missing one throws
        /// NullReferenceException, and malformed numbers, booleans or ticks throw FormatException.
        /// </summary>
        public UserSession(string xml)
        {
            XElement x = XElement.Parse(xml);
            Name = x.Element("Name").Value;
            IPAddress = x.Element("IPAddress").Value;
            Port = int.Parse(x.Element("Port").Value);
            Application = x.Element("Application").Value;
            IsGroup = bool.Parse(x.Element("IsGroup").Value);
            LastInteraction = new DateTime(long.Parse(x.Element("LastInteraction").Value));
            Password = x.Element("Password").Value;
            Ranking = int.Parse(x.Element("Ranking").Value);
            UserID = long.Parse(x.Element("UserID").Value);

        }

        public UserSession(int port)
        {
            Port = port;
        }

        /// <summary>
        /// Copies identity from the user. IPAddress, Application and LastInteraction stay at their
        /// defaults (null, null and DateTime.MinValue) until set.
        /// </summary>
        public UserSession(AldenoUser user, int port):this(port)
        {
            this.Groups = user.Groups;
            this.IsGroup = user.IsGroup;
            this.Name = user.Name;
            this.Password = user.Password;
            this.PasswordHash = user.PasswordHash;
            this.Ranking = user.Ranking;
            this.UserID = user.UserID;

            Port = port;

        }
    }
}
