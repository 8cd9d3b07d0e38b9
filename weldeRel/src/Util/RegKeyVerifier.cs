using weldeRel.Settings;
using weldeRel.WebCheck;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Security.Cryptography;

namespace weldeRel.Util
{
    /// <summary>
    /// Validates numeric registration keys (16 digits after cleaning, Luhn-checked), T keys and F
    /// (feature) keys written in the _codex alphabet. Parse results live in instance fields, so one
    /// instance must not check keys on two threads at once.
    /// </summary>
    public class RegKeyVerifier
    {
        private int _nVersion;
        private int _nA;
        private int _nB;
        private int _nLUHN;
        private int _month;
        private int _day;
        private int _year;
        private int _hash;
        private int _hash2;
        private int _valid;
        private int _FC_random;
        private int _FC_hash1;
        private int _FC_hash2;
        private int _FC_sequence;
        private int _FC_type;
        private int _v1_Rnd;
        private int _v1_Seq;
        private int _v1_Hash;

        private string _strValue;
        /// <summary>
        /// Digit alphabet for T and F keys: a character's index is its value, so the base is 24. It
        /// holds neither 'T' nor 'F', which lets those letters mark where segments start.
        /// </summary>
        public static string _codex = "6789BCDGHJKLMNPQRSXY2345";
        public static int _codeLength = _codex.Length;

        public int Version
        {
            get { return _nVersion; }
            set { _nVersion = value; }
        }

        public int FeatureCertSequence
        {
            get { return _FC_sequence; }
        }
        public int FeatureCertType
        {
            get { return _FC_type; }
        }

        public int Random
        {
            get { return _v1_Rnd; }
            set { _v1_Rnd = value; }
        }

        public int Sequence
        {
            get { return _v1_Seq; }
            set { _v1_Seq = value; }
        }

        public int Hash
        {
            get { return _v1_Hash; }
            set { _v1_Hash = value; }
        }

        public string StrValue
        {
            get { return _strValue; }
            set { _strValue = value; }
        }

        /// <summary>
        /// connect to registration key website and make sure this isn't a blacklisted key
        /// </summary>
        /// <param name="key">our reg key</param>
        /// <returns>returns true or false</returns>
        public Boolean CheckRegKeyInternet(string key)
        {
            RegCheck secure = new RegCheck();
            // Only a WebException counts as "not blacklisted". Any other exception from the check
            // reaches the caller.
            Boolean returnValue = true;
            try
            {
                returnValue = !secure.IsRegKeyBlacklisted(key);
            }
            catch (WebException)
            {
                // connection failed (so we can't check the key against the aldeno server)
                // skip check, returning valid key
            }
            return returnValue;
        }

        public bool PhoneHome(int instancePort, string pKey, out string latestVersion, out List<string> extraMessages)
        {
            bool valid = true;
            latestVersion = null;
            extraMessages = null;
            try
            {
                RegCheck secure = new RegCheck();

                PhoneHomeReturnInfo phoneHome = secure.PhoneHome(Environment.MachineName, GetUniqueComputerId(), pKey, ServerSettings.GetInstance(instancePort).ServerVersion, "en");
                // valid is set before the other outputs. An exception from the next two lines
                // keeps the IsDisabled result and leaves extraMessages null.
                valid = !phoneHome.IsDisabled;
                latestVersion = phoneHome.MostRecentUpdate.Version;
                extraMessages = new List<string>(phoneHome.ExtraMessages);
            }
            catch (WebException)
            {
                // connection failed (so we can't check the key against the aldeno server)
                // skip check, returning valid key
                DebugLogger.WriteLine("RegKeyVerifier", "Couldn't phone home - connection to aldeno server failed");
            }
            catch (Exception e)
            {
                // Any other failure is logged, and the key is still reported valid unless
                // IsDisabled was already read.
                DebugLogger.WriteException(e);
            }

            return valid;
        }

        /// <summary>
        /// Gets the OS install date and product ID, to get a unique identity for this system.
        /// http://social.msdn.microsoft.com/Forums/en-US/7aa71cdc-7bc1-4298-bec8-c1f0f9caa680/determining-windows-7-installation-date
        /// </summary>
        /// <returns></returns>
        public string GetUniqueComputerId()
        {
            // The 64-bit registry view is tried first, and an empty result falls back to the
            // default view. Only the MD5 hex digest is returned, never the raw ProductId and date.
            string uniqueID = GetUniqueComputerId64();
            if (String.IsNullOrEmpty(uniqueID))
            {
                uniqueID = GetUniqueComputerId32();
            }
            return GetMd5Sum(uniqueID);
        }

        public string GetUniqueComputerId32()
        {
            string uniqueID = string.Empty;
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion"))
                {
                    if (regKey != null)
                    {
                        uniqueID = (string)regKey.GetValue("ProductId");
                        // A missing InstallDate throws here. The catch then returns ProductId
                        // alone, since it was already assigned.
                        uniqueID += regKey.GetValue("InstallDate").ToString();
                    }
                }
            }
            catch
            {
            }
            return uniqueID;
        }

        public string GetUniqueComputerId64()
        {
            string uniqueID = string.Empty;
            try
            {
                // key in 64 bit registry has /Wow6432Node, which c# hides when we run in a 32-bit mode,
                // and other 64-bit achitecture apps.  So get the 64-bit-appropriate hardware key
                // http://stackoverflow.com/questions/17448468/what-is-the-difference-between-registry-hkey-currentconfig-and-microsoft-win32
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    
                    if (localKey != null)
                    {
                        using (RegistryKey regKey = localKey.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion"))
                        {
                            if (regKey != null)
                            {
                                // A ProductId that is not a string throws in the cast, and the
                                // catch returns an empty string.
                                uniqueID = (string)regKey.GetValue("ProductId");
                                Object v = regKey.GetValue("InstallDate");
                                if (v != null)
                                {
                                    uniqueID += v.ToString();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return uniqueID;
        }

        /// <summary>
        /// Private version of GetUniqueComputerId containing personal data
        /// </summary>
        /// <returns></returns>
        public string GetUniqueComputerIdPrivate()
        {
            string uniqueID = string.Empty;
            // There is no try block here, so a missing InstallDate value throws to the caller.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion");
            if (rk != null)
            {
                string[] k = rk.GetValueNames();
                uniqueID = (string)rk.GetValue("ProductId");
                uniqueID += (string)rk.GetValue("RegisteredOwner");
                uniqueID += rk.GetValue("InstallDate").ToString();
                uniqueID += (string)rk.GetValue("RegisteredOrganization");
            }
            return GetMd5Sum(uniqueID);
        }

        /// <summary>
        /// Generate md sum hash from string
        /// </summary>
        /// <param name="str">string from which hash will be generated</param>
        /// <returns></returns>
        private string GetMd5Sum(string str)
        {
            string ret;

            Encoder enc = System.Text.Encoding.Unicode.GetEncoder();
            // UTF-16 uses exactly two bytes per char, so "AB" fills this 4-byte buffer exactly.
            byte[] unicodeText = new byte[str.Length * 2];
            enc.GetBytes(str.ToCharArray(), 0, str.Length, unicodeText, 0, true);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(unicodeText);

            // Build the final string by converting each byte
            // into hex and appending it to a StringBuilder
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, so the 16-byte MD5 becomes a
                // 32-character string.
                sb.Append(result[i].ToString("X2"));
            }

            // And return it
            ret = sb.ToString();

            return ret;
        }

        /// <summary>
        /// Check if the product key is OK
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public bool CheckRegKey(string pKey)
        {
            if (string.IsNullOrWhiteSpace(pKey))
            {
                return false;
            }
            int nErr = 0;

            // The Luhn check runs on digits only, so dashes or spaces in a typed key take no
            // position.
            string strTemp = MakeCleanString(pKey);
            if (CheckLUHN(strTemp))
            {
                SetValue(strTemp);
                // Only versions 4 and 5 pass here; CheckRegKeyAll also accepts 1 and 2.
                if (_nVersion != 4 && _nVersion != 5) nErr++;
                // Keep the hash read from the key before SetValue overwrites _v1_Hash with the one
                // computed from the same sequence and random values.
                int nHash = _v1_Hash;
                SetValue(_v1_Seq, _v1_Rnd, _nVersion);
                if (nHash != _v1_Hash) nErr++;
            }
            else
                nErr++;

            return (nErr == 0);
        }

        public bool CheckRegKeyAll(string pKey)
        {
            int nErr = 0;

            string strTemp = MakeCleanString(pKey);
            if (CheckLUHN(strTemp))
            {
                SetValue(strTemp);
                if (_nVersion != 1 && _nVersion != 2 && _nVersion != 4 && _nVersion != 5) nErr++;
                int nHash = _v1_Hash;
                SetValue(_v1_Seq, _v1_Rnd, _nVersion);
                if (nHash != _v1_Hash) nErr++;
            }
            else
                nErr++;

            return (nErr == 0);
        }

        #region Regkey stuff

        #region Regkey Methods
        public void SetValue(string rKey)
        {
            // Reset first, so a key with version 3, 0 or above 5 leaves sequence, random and hash
            // at 0.
            _v1_Rnd = _v1_Seq = _v1_Hash = 0;

            if (rKey.Length == 0) return;

            _strValue = rKey;

            zCleanupValueString();
            zBreakupValueString();

            // Versions 4 and 5 share one bit layout and one hash.
            if (_nVersion == 1)				// Base Version
                zGetVersion1Data();
            else if (_nVersion == 2)		// Base Version
                zGetVersion2Data();
            else if (_nVersion == 4 || _nVersion == 5)
                zGetVersion4Data();
        }

        /// <summary>
        /// If you want to create a regkey
        /// </summary>
        /// <param name="nSeq"></param>
        /// <param name="nRnd"></param>
        /// <param name="nVer"></param>
        public void SetValue(int nSeq, int nRnd, int nVer)
        {
            // _strValue is cleared below, so after this call the instance describes these numbers,
            // not a parsed string.
            _nVersion = nVer;
            _v1_Seq = nSeq;
            _v1_Rnd = nRnd;

            if (nVer == 1)				// Base Version
                _v1_Hash = MakeVersion1Hash(nSeq, nRnd);
            else if (nVer == 2)
                _v1_Hash = MakeVersion2Hash(nSeq, nRnd);
            else if (nVer == 4 || nVer == 5)
                _v1_Hash = MakeVersion4Hash(nSeq, nRnd);

            _strValue = string.Empty;
        }
        #endregion


        #region Private Methods
        private int zGetNumber(int ofs, int len)
        {
            int retVal = 0;

            // A string too short for the field yields 0 instead of throwing. The input is digits
            // only, and 7 digits (at most 9,999,999) fit an int.
            if (_strValue.Length >= (ofs + len))
                retVal = Convert.ToInt32(_strValue.Substring(ofs, len));

            return retVal;
        }

        private void zCleanupValueString()
        {
            _strValue = MakeCleanString(_strValue);
        }

        private string MakeCleanString(string ss)
        {
            // Keeps only ASCII digits: "1234-5678" becomes "12345678".
            StringBuilder anbuf = new StringBuilder(ss);
            StringBuilder ansbuf = new StringBuilder();
            String ss2 = "0123456789";

            for (int i = 0; i < anbuf.Length; i++)
            {
                if (ss2.IndexOf(anbuf[i]) != -1)
                {
                    ansbuf.Append(anbuf[i]);
                }
            }

            return ansbuf.ToString();
        }

        private void zBreakupValueString()
        {
            zCleanupValueString();

            // Digit layout after cleaning: [0] version, [1..7] A, [8..14] B, [15] Luhn check
            // digit, read by fixed position.
            _nVersion = _nA = _nB = _nLUHN = 0;

            _nVersion = zGetNumber(0, 1);
            _nA = zGetNumber(1, 7);
            _nB = zGetNumber(8, 7);
            _nLUHN = zGetNumber(15, 1);
        }

        /// <summary>
        /// A and B each carry 23 bits split into fields of 5, 10 and 8 bits. Joining A's field
        /// (high) with B's (low) gives a 10-bit random, a 20-bit sequence and a 16-bit hash.
        /// </summary>
        private void zGetVersion1Data()
        {
            // Total Bits = 5 + 10 + 8
            int p1 = 5;
            int p2 = 10;
            int p3 = 8;
            int p4 = 0;
            int p5 = 0;

            // Break out the A
            zBreakupAB(_nA, ref p1, ref p2, ref p3, ref p4, ref p5);

            int q1 = 5;
            int q2 = 10;
            int q3 = 8;

            // Break out the B
            zBreakupAB(_nB, ref q1, ref q2, ref q3, ref p4, ref p5);

            // ************ Get Random Number
            _v1_Rnd = (p1 << 5) | q1;

            // ************ Get Sequence Number
            _v1_Seq = (p2 << 10) | q2;

            // ************ Get Hash 
            _v1_Hash = (p3 << 8) | q3;
        }

        /// <summary>
        /// Widths 7, 8 and 8 give a 14-bit random, a 16-bit sequence and a 16-bit hash.
        /// </summary>
        private void zGetVersion2Data()
        {
            // Same deal as Version 1 - Just different offsets
            // Total Bits = 7 + 8 + 8
            int p1 = 7;
            int p2 = 8;
            int p3 = 8;
            int p4 = 0;
            int p5 = 0;

            // Break out the A
            zBreakupAB(_nA, ref p1, ref p2, ref p3, ref p4, ref p5);

            int q1 = 7;
            int q2 = 8;
            int q3 = 8;

            // Break out the B
            zBreakupAB(_nB, ref q1, ref q2, ref q3, ref p4, ref p5);

            // ************ Get Random Number
            _v1_Rnd = (p1 << 7) | q1;

            // ************ Get Sequence Number
            _v1_Seq = (p2 << 8) | q2;

            // ************ Get Hash 
            _v1_Hash = (p3 << 8) | q3;
        }

        /// <summary>
        /// Widths 10, 8 and 5 give a 20-bit sequence, a 16-bit hash and a 10-bit random; the field
        /// order differs from versions 1 and 2.
        /// </summary>
        private void zGetVersion4Data()
        {
            // Total Bits = 10 + 8 + 5
            int p1 = 10;
            int p2 = 8;
            int p3 = 5;
            int p4 = 0;
            int p5 = 0;

            // Break out the A
            zBreakupAB(_nA, ref p1, ref p2, ref p3, ref p4, ref p5);

            int q1 = 10;
            int q2 = 8;
            int q3 = 5;

            // Break out the B
            zBreakupAB(_nB, ref q1, ref q2, ref q3, ref p4, ref p5);

            _v1_Seq = (p1 << 10) | q1;
            _v1_Hash = (p2 << 8) | q2;
            _v1_Rnd = (p3 << 5) | q3;
        }

        /// <summary>
        /// Deals the top nBits of nAB round-robin to the nonzero width fields, most significant bit
        /// first, each into the highest unfilled bit of its field; exhausted fields are skipped.
        /// With widths 2 and 1, nAB = 0b110 gives p1 = 0b10 and p2 = 1. Only the low nBits are
        /// read, so a 7-digit value above 8,388,607 loses bit 23.
        /// </summary>
        private void zBreakupAB(int nAB, ref int p1, ref int p2, ref int p3, ref int p4, ref int p5)
        {
            int nBits = 0;
            int nThisBit, i;
            int[] anBit = new int[5];
            int[] nFinal = new int[5];
            int nTotal = 0;

            for (i = 0; i < 5; i++)
            {
                anBit[i] = nFinal[i] = 0;
            }

            // On entry these are widths; they are zeroed here and come back holding the extracted
            // values.
            if (p1 != 0) { nBits += p1; anBit[0] = p1; nTotal++; p1 = 0; }
            if (p2 != 0) { nBits += p2; anBit[1] = p2; nTotal++; p2 = 0; }
            if (p3 != 0) { nBits += p3; anBit[2] = p3; nTotal++; p3 = 0; }
            if (p4 != 0) { nBits += p4; anBit[3] = p4; nTotal++; p4 = 0; }
            if (p5 != 0) { nBits += p5; anBit[4] = p5; nTotal++; p5 = 0; }

            nThisBit = 0;
            int nn = 1;

            // Create Current Bit
            if (nBits > 1)
                nn <<= nBits - 1;

            while (nBits > 0)
            {
                int nVal = nAB & nn;
                if (nVal != 0)
                {
                    nVal = (1 << (anBit[nThisBit] - 1));
                    nFinal[nThisBit] |= nVal;
                }

                anBit[nThisBit]--;
                nn >>= 1;
                nBits--;

                if (nBits > 0)
                {
                    // nTotal + 2 steps are enough to wrap the whole field list once and reach a
                    // field that still has bits.
                    for (i = (nTotal + 2); i > 0; i--)
                    {
                        nThisBit++;
                        if (nThisBit >= nTotal)
                            nThisBit = 0;

                        if (anBit[nThisBit] > 0)
                            break;
                    }
                }
            }

            // Copy final data
            p1 = nFinal[0];
            p2 = nFinal[1];
            p3 = nFinal[2];
            p4 = nFinal[3];
            p5 = nFinal[4];
        }

        private int MakeVersion1Hash(int nSeq, int nRnd)
        {
            const int Version = 1;

            int a1 = Version;
            int a2 = Version * 2;
            int a12 = (a1 * 10) + a2;
            // For non-negative inputs a3 is 0..654, so 12 + 100 * a3 is at most 65,412 and fits
            // the 16-bit hash field.
            int a3 = ((nSeq + 3277) * 3 + nRnd) % 655;

            if (a3 < 0 || a3 > 654)
                throw new Exception("a3 < 0 or a3 > 654 in MakeVersion1Hash");

            a3 *= 100;

            int i = a12 + a3;
            return i;
        }

        private int MakeVersion2Hash(int nSeq, int nRnd)
        {
            const int _bits2 = 0; // Top 2 Bits Wanted

            int a1 = ((nSeq + 9876) * 7) % 9999;
            int a2 = ((nRnd + 12345) * 13) % 8888;
            int a3 = ((nSeq + 3277) * 3 + nRnd) % 655;

            // _bits2 is 0, so only the sum counts. The mask keeps the 16 bits the hash field
            // holds.
            int aa = (_bits2 << 14) + (a1 + a2 + a3) * 9;

            return (aa & 0xFFFF);
        }

        private int MakeVersion4Hash(int nSeq, int nRnd)
        {
            int a1 = 1;
            int a2 = 2;
            int a12 = (a1 * 9) + a2;
            // With nSeq = 0 and nRnd = 0, a3 = 6842 % 643 = 412 and the hash is 11 + 412 * 99 =
            // 40,799. The maximum, 11 + 642 * 99 = 63,569, fits 16 bits.
            int a3 = ((nSeq + 3421) * 2 + nRnd) % 643;

            // Parsed sequence and random values are never negative, so only a negative caller
            // argument reaches this throw.
            if (a3 < 0 || a3 > 642)
                throw new Exception("a3 < 0 or a3 > 642 in MakeVersion4Hash");

            a3 *= 99;

            int i = a12 + a3;

            return i;
        }

        private Boolean IsDigit(char cc)
        {
            const String _digits = "0123456789";

            if (_digits.IndexOf(cc) == -1)
                return false;

            return true;
        }

        /// <summary>
        /// Check that LUHN check digit is correct 
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public bool CheckLUHN(string pKey)
        {
            int i = CalcLUHN(pKey, true);
            int n = -1;

            // An empty key leaves n at -1, which never equals a check digit of 0..9.
            if (pKey.Length > 0)
            {
                StringBuilder sb = new StringBuilder(pKey);
                // Get the last digit in the pKey
                for (int ofs = pKey.Length - 1; ofs > -1; ofs--)
                {
                    if (IsDigit(sb[ofs]))
                    {
                        // Convert.ToInt32(char) gives the character code; subtracting 0x30 maps
                        // '0'..'9' to 0..9.
                        n = (int)(Convert.ToInt32(sb[ofs]) - 0x30); // '0'
                        break;
                    }
                }
            }
            return (n == i);
        }

        /// <summary>
        /// Luhn sum: going right to left from the last data position, every other digit is doubled
        /// and the digits of each product are summed. Non-digits are skipped but still take a
        /// position. For "79927398713" with the check included, the doubled digits give 28 and the
        /// rest 39; n = 67, so the result is 3, matching the last character.
        /// </summary>
        public int CalcLUHN(string pKey, Boolean bLuhnIncluded)
        {
            int n = 0;
            int ofs;
            int len = pKey.Length - 1;
            int d, i;
            StringBuilder sb = new StringBuilder(pKey);

            if (bLuhnIncluded) len--;

            ofs = len;
            while (ofs > -1)
            {
                if (IsDigit(sb[ofs]))
                {
                    d = (int)(Convert.ToInt32(sb[ofs]) - 0x30);
                    d *= 2;
                    if (d > 9)
                    {
                        int n1 = d / 10;
                        n += n1;
                        n += (d - (n1 * 10));
                    }
                    else
                        n += d;
                }
                ofs -= 2;
            }

            ofs = len - 1;
            while (ofs > -1)
            {
                if (IsDigit(sb[ofs]))
                    n += (int)(Convert.ToInt32(sb[ofs]) - 0x30); // '0'

                ofs -= 2;
            }

            // Add Up the number & do some subtraction
            d = (int)(10 - (n % 10));

            // 10 - n % 10 is 10 when n is a multiple of 10; that case maps to check digit 0.
            if (d == 10) d = 0;

            return d;
        }
        #endregion
        #endregion

        #region TKey stuff

        #region TKey Public Methods
        /// <summary>
        /// Returns the expiration date of a T key passed in (as a string).  Only useful if you
        /// want to tell the user wheni t's gonna expire.  If you want to know if it's already expired,
        /// it's best to use TKeyValid().TotalSeconds < 0
        /// 
        /// If the T key fails any validation checks, returns a default DateTime
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public DateTime TKeyGetExpireDate(string pKey)
        {
            DateTime dt = new DateTime();
            if (LoadTKey(pKey))
            {
                dt = this.GetExpireDate();
            }
            return dt;
        }

        /// <summary>
        /// Checks if a T key has passed it's expiration date.
        /// If the T key fails any validation checks, it's considered to be expired.
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public bool CheckTKeyExpired(string pKey)
        {
            bool bIsExpired = true;
            if (LoadTKey(pKey))
            {
                bIsExpired = TKeyExpired();
            }
            return bIsExpired;
        }

        /// <summary>
        /// Checks if a T key conains valid hash values (data is correct, to detect tampering).
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public bool CheckTKey(string pKey)
        {
            bool bIsGood = false;
            // Non-short-circuit &: all three operands run, but the result is false whenever
            // LoadTKey fails.
            if (LoadTKey(pKey) & _hash == FirstHash() & _hash2 == SecondHash())
            {
                bIsGood = true;
            }
            return bIsGood;
        }

        /// <summary>
        /// Gets the date stored within the T key, as a DateTime.  Useful if you want to display
        /// the date, but need to store it.
        /// </summary>
        /// <returns></returns>
        public DateTime TKeyGetDate()
        {
            // A loaded month outside 1..12, or a day the month lacks, makes this constructor throw
            // ArgumentOutOfRangeException.
            return new DateTime(_year, _month, _day);
        }

        /// <summary>
        /// Gets the exact expiration date - the TKey date plus the valid days
        /// </summary>
        /// <returns></returns>
        public DateTime GetExpireDate()
        {
            // Expiry is the midnight after the last valid day. A key dated day D with _valid = 5
            // lasts until the start of D + 6.
            return TKeyGetDate().AddDays(Convert.ToDouble(_valid + 1));
        }
        #endregion

        #region TKey Private Methods
        /// <summary>
        /// Checks if a T key is expired (date within the T key is before today's date).
        /// True = expired, false = OK!
        /// </summary>
        /// <returns></returns>
        private Boolean TKeyExpired()
        {
            DebugLogger.WriteLine("TKeyExpired", "start");
            Boolean ret = true;
            var dt = DateTime.UtcNow; // these 2 lines mean that expiration occurs at midnight in Utc time zone
            DebugLogger.WriteLine("TKeyExpired", string.Format("dt = {0}", dt));

            String strInFile = _month.ToString() + "/" + _day.ToString() + "/" + _year.ToString();
            DebugLogger.WriteLine("TKeyExpired", string.Format("myDate = {0}", strInFile));
            DebugLogger.WriteLine("TKeyExpired", string.Format("TKeyDate() = {0}", TKeyGetDate().ToString()));

            var k1 = TKeyGetDate();
            DebugLogger.WriteLine("TKeyExpired", string.Format("GetExpireDate() = {0}", GetExpireDate().ToString()));

            var k2 = GetExpireDate();

            // Both bounds are exclusive. DateTime comparison ignores Kind, so the stored dates are
            // compared as if they were UTC.
            if (k1 < dt && dt < k2)
                ret = false;

            return ret;
        }

        /// <summary>
        /// Returns a time duration for how much longer the T key is valid.  Can be used to 
        /// show user how many days have elapsed, or if it's expired, show or calculate the number of 
        /// seconds that have elapsed since expired.
        /// </summary>
        /// <returns></returns>
        public TimeSpan TKeyValid()
        {
            var dt = DateTime.UtcNow;
            // The result is negative once the expiry has passed.
            return TimeSpan.FromTicks(GetExpireDate().Ticks - dt.Ticks);
        }

        /// <summary>
        /// Attempts to load a T key with the specified appkey, and set internal properties
        /// of this class that define the T key's data
        /// </summary>
        /// <param name="pKey"></param>
        /// <returns></returns>
        private Boolean LoadTKey(string pKey)
        {
            Boolean bRes = false;

            // Only spaces are dropped. Any other character outside _codex makes MakeTheNumber
            // return -1.
            pKey = pKey.Replace(" ", string.Empty);

            // min size is 4: 2 version characters, and 2 data characters
            if ((pKey.Length > 4) && (pKey.Substring(0, 1).CompareTo("T") == 0))
            {
                int n;

                // Find the second version character, if any. Start search at string position 1.
                n = pKey.IndexOf("T", 1);
                if (n != -1)
                {
                    String s1, s2;
                    s1 = pKey.Substring(0, n);
                    s2 = pKey.Substring(n);

                    var n1 = MakeTheNumber(s1);
                    if (n1 != -1)
                    {
                        // First segment: bits 0..4 hold the valid days (0..31), bits 5..21 a
                        // 17-bit hash, and bits 22 and up the month.
                        _valid = n1 & 0x1F;
                        _hash = (n1 & 0x3FFFE0) >> 5;
                        _month = n1 >> (5 + 17);

                        n1 = MakeTheNumber(s2);
                        if (n1 != -1)
                        {
                            // Second segment: bits 0..4 hold the day, bits 5..17 a 13-bit year,
                            // and bits 18 and up the second hash.
                            _day = n1 & 0x1F;
                            _year = (n1 & 0x3FFE0) >> 5;
                            _hash2 = n1 >> (5 + 13);
                            bRes = true;
                        }
                    }
                }
            }
            return bRes;
        }
        
        private int MakeTheNumber(string pKey)
        {
            int i;
            int n = 0;
            StringBuilder sb = new StringBuilder(pKey);

            // Index 0 (the 'T' or 'F') is skipped, and the last character is the most significant:
            // "T97" gives 3 + 1 * 24 = 27.
            for (i = (pKey.Length - 1); i > 0; i--)
            {
                var v = FindDigit(sb[i]);
                if (v == -1)
                    return -1;
                // int arithmetic is unchecked by default, so more than six digits after the letter
                // (24^7 > int.MaxValue) wrap silently.
                n = ((n * _codeLength) + v);
            }
            return n;
        }

        private int FindDigit(char c)
        {
            int x = _codex.IndexOf(c);
            return x;
        }

        private int FirstHash()
        {
            return _day * 29 + _month * 5 + _valid * 4 + _year;
        }

        private int SecondHash()
        {
            return (_month % 5) + _day * 30 + _valid * 6 + _year;
        }

        public Boolean CheckFeatureKey(string pKey)
        {
            Boolean bIsGood = false;
            if (LoadFeatureKey(pKey) & _FC_hash1 == FirstFeatureHash() & _FC_hash2 == SecondFeatureHash())
            {
                bIsGood = true;
            }
            return bIsGood;

        }

        private Boolean LoadFeatureKey(string pKey)
        {
            Boolean bRes = false;

            pKey = pKey.Replace(" ", string.Empty);

            // min size is 4: 2 version characters, and 2 data chars
            if (pKey.Length > 4 && pKey.Substring(0, 1).CompareTo("F") == 0)
            {
                int n;

                // Find the second version character, if any. Start search at string position 1
                n = pKey.IndexOf("F", 1);
                if (n != -1)
                {
                    String s1, s2;
                    s1 = pKey.Substring(0, n);
                    s2 = pKey.Substring(n);

                    var n1 = MakeTheNumber(s1);
                    if (n1 != -1)
                    {
                        // First segment: bits 0..19 hold the sequence and bits 20..30 an 11-bit
                        // hash. In the second, bits 0..9 hold a 10-bit hash, bits 10..19 the type,
                        // and bits 20 and up the random value.
                        _FC_sequence = n1 & 0xFFFFF;
                        _FC_hash1 = (n1 & 0x7FF00000) >> 20;

                        n1 = MakeTheNumber(s2);
                        if (n1 != -1)
                        {
                            _FC_hash2 = n1 & 0x3FF;
                            _FC_type = (n1 & 0xFFC00) >> 10;
                            _FC_random = n1 >> 20;
                            bRes = true;
                        }
                    }
                }
            }
            return bRes;
        }

        private int FirstFeatureHash()
        {
            // The masks match the stored widths: 0x7FF for the 11-bit field here, 0x3FF for the
            // 10-bit one in SecondFeatureHash.
            return (_FC_type * 31 + _FC_sequence + _FC_random) & 0x7FF;
        }

        private int SecondFeatureHash()
        {
            return (_FC_sequence % 5 + _FC_type * 13 + _FC_random) & 0x3FF;
        }

        #endregion

        #region TKey - version 1 Methods
        #region TKey - Version 1 - Private Methods

        /// <summary>
        /// Returns the index in _codex, or -1 when the byte matches no character.
        /// </summary>
        private int FindIndex(byte b)
        {
            int i;
            int n = 0;

            for (i = 0; i < _codex.Length; i++)
            {
                if (b == (byte)_codex[i])
                {
                    n = 1;
                    break;
                }
            }

            if (n == 0) i = -1;

            return i;
        }

        private byte[] Str2ByteArray(string ss)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(ss);
        }

        private long String2Long(string code)
        {
            int n;
            long l = 0;
            byte[] b = Str2ByteArray(code);

            // Unlike MakeTheNumber, index 0 is included. Every character is a base-24 digit, and
            // the last one is the most significant.
            for (int i = (code.Length - 1); i > -1; i--)
            {
                byte b1 = b[i];
                n = FindIndex(b1);
                if (n == -1)
                {
                    l = -1;
                    break;
                }
                l = l * _codeLength;
                l = l + n;
            }

            return l;
        }
        #endregion

        #region TKey - Version 1 - Public Methods
        /// <summary>
        /// Verify that the Expire Key is OK
        /// </summary>
        /// <param name="ss"></param>
        /// <returns></returns>
        public Boolean VerifySuperDuper(string ss)
        {
            const long sd0 = 31;
            const long sd1 = 131071;
            const long sd2 = 2097151;
            const long sd3 = 8589934591;
            const long sd4 = 35184372088831;

            long x1, x2, x3, x4, x5, x6, x7;
            long svd;

            long n = String2Long(ss);

            // Fields of n: x1 holds bits 0..4, x2 bits 5..16, x3 bits 17..20, x4 bits 21..32, x5
            // bits 33..44, and x6 bits 45 and up. x2 and x4 must equal the values recomputed from
            // the others.
            x1 = n & sd0;
            x2 = (n & sd1) >> 5;
            x3 = (n & sd2) >> 17;
            x4 = (n & sd3) >> 21;
            x5 = (n & sd4) >> 33;
            x6 = n >> 45;

            x7 = x1 * 7 + x3 * 3 + x6 * 2 + x5;

            svd = x1 % 5 + (long)(x3 * 10) + x6 * 3 + x5;

            if (n != -1 && x4 == x7 && x2 == svd)
            {
                // By Valid's parameters, x3 is the month, x1 the day, x5 the year and x6 the
                // number of valid days.
                if (Valid((int)x3, (int)x1, (int)x5, (int)x6).Ticks > 0L)
                    return true;
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculate the number of days till the Expire Key is expired
        /// </summary>
        /// <param name="mon"></param>
        /// <param name="day"></param>
        /// <param name="year"></param>
        /// <param name="valid"></param>
        /// <returns></returns>
        private TimeSpan Valid(int mon, int day, int year, int valid)
        {
            DateTime today = DateTime.UtcNow;
            StringBuilder smon = new StringBuilder(mon.ToString());
            StringBuilder sday = new StringBuilder(day.ToString());
            StringBuilder syear = new StringBuilder(year.ToString());

            DateTime inFile =
                DateTime.Parse(smon + "/" + sday + "/" + syear + " 00:00:00");

            // Same rule as GetExpireDate: the key stays valid through the day that lies valid days
            // after its date.
            inFile = inFile.AddDays(Convert.ToDouble(valid + 1));

            return TimeSpan.FromTicks(inFile.Ticks - today.Ticks);
        }
        #endregion
        #endregion

        #endregion

    }
}
