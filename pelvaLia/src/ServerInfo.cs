/*
 * Holds one discovered server's name, address, port and time of last reply, and builds the AllInfo
 * text that display, ordering and equality all use. The Address and Port setters raise
 * PropertyChanged for themselves and for AllInfo, so a bound view refreshes both values.
 * ServerDiscovery refreshes LastResponse on each repeat reply and drops entries whose last reply
 * is over 5 seconds old.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace pelvaLia
{
    //this object keeps track of the information where we found a server
    public class ServerInfo : INotifyPropertyChanged, IComparable, IEquatable<ServerInfo>
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            // Raises no change notification, although AllInfo includes the name.
            set
            {
                _name = value;
            }
        }

        private string _address;
        [Obfuscation(Exclude = true)]
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                NotifyPropertyChanged("Address");
                NotifyPropertyChanged("AllInfo");
            }
        }

        private int _port;
        [Obfuscation(Exclude = true)]
        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                NotifyPropertyChanged("Port");
                NotifyPropertyChanged("AllInfo");
            }
        }

        //this doesn't need to be notified:  not exposed by UI
        DateTime _lastPing;
        public DateTime LastResponse
        {
            get { return _lastPing; }
            set { _lastPing = value; }
        }

        /// <summary>
        /// A null Address makes this throw. A parameterless instance with no values set gives " (
        /// :-1 ) ".
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string AllInfo { get { return Name + " ( " + Address.ToString() + ":" + Port.ToString() + " ) "; } }
        public override string ToString()
        {
            return AllInfo;
        }

        /// <summary>
        /// Fields are assigned directly, so construction raises no PropertyChanged events.
        /// </summary>
        public ServerInfo(String serverAddress, int port, string name)
        {
            _name = name;
            _port = port;
            _address = serverAddress;
        }

        public ServerInfo()
        {
            _name = string.Empty;
            // -1 means no port has been set yet.
            _port = -1;
            _address = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// A culture-sensitive comparison of the AllInfo text.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null or non-ServerInfo argument leaves other null, and the next line then throws.
            ServerInfo other = obj as ServerInfo;
            return this.ToString().CompareTo(other.ToString());
        }

        /// <summary>
        /// Two entries are equal when name, address and port match, whatever their LastResponse.
        /// </summary>
        public bool Equals(ServerInfo other)
        {
            return this.ToString() == other.ToString();
        }

    }
}
