/*
 * Holds one advanced-search result: a date, byte size, name, path, drawer fields, two id fields,
 * and key and hash values. Two read-only properties turn the stored date and size into display
 * strings, and every other property reads and writes its backing field directly.
 */
using System;
using System.Reflection;

namespace weldeRel.Data
{
    public class AdvSearch
    {
        private DateTime _date;
        private long _drawerID;
        private long _size;
        private string _name;
        private string _path;
        private long _cuid;
        private long _duid;


        private string _drawerName;

        [Obfuscation(Exclude = true)]
        public string DateAsString
        {
            get
            {
                // Formats the date as a two-digit day, abbreviated month, four-digit year and
                // 12-hour time with an AM/PM designator, using the current culture's names.
                return _date.ToString("dd MMM yyyy hh:mm:ss tt");
            }
        }

        [Obfuscation(Exclude = true)]
        public string SizeAsString
        {
            get
            {
                // The size is in bytes and is truncated to whole kilobytes, except that a nonzero
                // size under 1024 shows as 1 KB. For example, 500 gives 500 / 1024 = 0 with
                // remainder 500, so it shows "1 KB"; 2047 shows "1 KB"; and 0 shows "0 KB".
                long remainder = _size % 1024;
                long kilobytes = _size / 1024;
                if (remainder != 0 && kilobytes == 0)
                {
                    kilobytes = 1;
                }
                return kilobytes.ToString("D") + " KB";
            }
        }

        public long DrawerID
        {
            get { return _drawerID; }
            set { _drawerID = value; }
        }

        public DateTime TheDate
        {
            get { return _date; }
            set { _date = value; }
        }

        public int CryptKey { get; set; }
        public string CryptHash { get; set; }


        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }

        [Obfuscation(Exclude = true)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [Obfuscation(Exclude = true)]
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public long Cuid
        {
            get { return _cuid; }
            set { _cuid = value; }
        }

        public long Duid
        {
            get { return _duid; }
            set { _duid = value; }
        }

        [Obfuscation(Exclude = true)]
        public string DrawerName
        {
            get { return _drawerName; }
            set { _drawerName = value; }
        }

        /// <summary>
        /// The id fields, CryptKey and DrawerID start at -1, the strings start empty rather than
        /// null, and the date starts at zero ticks, which is DateTime's minimum.
        /// </summary>
        public AdvSearch()
        {
            _drawerName = string.Empty;
            _name = string.Empty;
            _path = string.Empty;
            this.CryptHash = string.Empty;
            this.CryptKey = -1;
            _cuid = -1;
            _duid = -1;
            _date = new DateTime(0);
            _size = 0;
            _drawerID = -1;

        }

    }

}
