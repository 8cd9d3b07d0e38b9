using System;
using System.Reflection;
using System.ComponentModel;                // For INotifyPropertyChanged interface

namespace pelvaLia
{
    /// <summary>
    /// Contains the necessary info to connect to a server: the name, ip, and port.
    /// This object REALLY does nothing.  It is basically a holder for three variables.
    /// </summary>
    public class ServerInfo : INotifyPropertyChanged, IComparable, IEquatable<ServerInfo>
    {
        private string _name;
        private string _address;
        private int _port;
        private DateTime _lastPing;

        /// <summary>
        /// The Name of the server
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The IP Address of the server
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Address
        {
            get { return _address; }
            // AllInfo is built from Address and Port, so both setters raise a change for AllInfo
            // too. Name and LastResponse raise nothing.
            set { _address = value; NotifyPropertyChanged("Address"); NotifyPropertyChanged("AllInfo"); }
        }
        
        /// <summary>
        /// The tcp port the server is listening on
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int Port
        {
            get { return _port; }
            set { _port = value; NotifyPropertyChanged("Port"); NotifyPropertyChanged("AllInfo"); }
        }

        /// <summary>
        /// A DateTime field to keep track of when the server last sent a keepalive.
        /// </summary>
        public DateTime LastResponse
        {
            get { return _lastPing;  }
            set { _lastPing = value; }
        }


        /// <summary>
        /// Returns name ( ip:port )
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string AllInfo
        {
            get{ return Name + " ( " + Address.ToString() + ":" + Port.ToString() + " ) "; }
        }

        public override string ToString()
        {
            return AllInfo;
        }

        /// <summary>
        /// class parameter constructor
        /// </summary>
        /// <param name="serverAddress"></param>
        /// <param name="port"></param>
        public ServerInfo(string serverAddress, int port, string name)
        {
            _name = name;
            _port = port;
            _address = serverAddress;
        }

        public ServerInfo()
        {
            _name = string.Empty;
            // -1 marks a port not yet set.
            _port = -1;
            _address = string.Empty;
        }

        // this is a binding source.  The class binds to the GUI controls, so the GUI is abstracted away from the backing data....
        public event PropertyChangedEventHandler PropertyChanged;

        // fires when the data is updated so the GUI can see it changed.
        private void NotifyPropertyChanged(String info)
        {
            // The event is null while nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public int CompareTo(object obj)
        {
            ServerInfo temp = obj as ServerInfo;
            // Ordering is by the display string, so servers sort by name first, then address, then
            // port.
            return this.ToString().CompareTo(temp.ToString());
        }


        public bool Equals(ServerInfo other)
        {
            // Equal only when name, address and port all match. LastResponse is ignored.
            return this.ToString() == other.ToString();
        }
    }
}
