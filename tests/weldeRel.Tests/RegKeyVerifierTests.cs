using System;
using weldeRel.Util;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// Registration and trial (T) keys, built here the way RegKeyVerifier reads them: the test
    /// spreads the fields over the key's digits as its zBreakupAB takes them apart, and takes the
    /// hash and check digit from the verifier's own SetValue and CalcLUHN.
    /// </summary>
    public class RegKeyVerifierTests
    {
        public RegKeyVerifierTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void RegistrationKeyBuiltByTheRulesIsAccepted()
        {
            var verifier = new RegKeyVerifier();
            verifier.SetValue(12345, 678, 4);
            string key = Version4Key(12345, 678, verifier.Hash);

            Assert.True(new RegKeyVerifier().CheckRegKey(key));
            // The dashes of the printed form are ignored.
            Assert.True(new RegKeyVerifier().CheckRegKey(key.Substring(0, 4) + "-" + key.Substring(4, 4) + "-" + key.Substring(8, 4) + "-" + key.Substring(12)));
        }

        [Fact]
        public void RegistrationKeyWithWrongHashIsRefusedEvenWithAGoodCheckDigit()
        {
            var verifier = new RegKeyVerifier();
            verifier.SetValue(12345, 678, 4);
            string key = Version4Key(12345, 678, verifier.Hash + 1);

            Assert.True(new RegKeyVerifier().CheckLUHN(key));
            Assert.False(new RegKeyVerifier().CheckRegKey(key));
        }

        [Fact]
        public void RegistrationKeyWithWrongCheckDigitOrVersionIsRefused()
        {
            var verifier = new RegKeyVerifier();
            verifier.SetValue(12345, 678, 4);
            string key = Version4Key(12345, 678, verifier.Hash);
            char wrongDigit = key[15] == '9' ? '0' : (char)(key[15] + 1);

            Assert.False(new RegKeyVerifier().CheckRegKey(key.Substring(0, 15) + wrongDigit));
            Assert.False(new RegKeyVerifier().CheckRegKey(""));
        }

        [Fact]
        public void OldVersionKeyPassesOnlyTheCheckOfAllVersions()
        {
            var verifier = new RegKeyVerifier();
            verifier.SetValue(12345, 678, 1);
            int hash = verifier.Hash;
            // Version 1: random 5 + 5 bits, sequence 10 + 10, hash 8 + 8.
            int a = Combine(new[] { 678 >> 5, 12345 >> 10, hash >> 8 }, new[] { 5, 10, 8 });
            int b = Combine(new[] { 678 & 0x1F, 12345 & 0x3FF, hash & 0xFF }, new[] { 5, 10, 8 });
            string key = WithCheckDigit("1" + a.ToString("D7") + b.ToString("D7"));

            Assert.True(new RegKeyVerifier().CheckRegKeyAll(key));
            Assert.False(new RegKeyVerifier().CheckRegKey(key));
        }

        [Fact]
        public void ExpiredTrialKeyIsRecognisedAsExpired()
        {
            string key = TrialKey(new DateTime(2020, 1, 15), 30);
            var verifier = new RegKeyVerifier();

            Assert.True(verifier.CheckTKey(key));
            Assert.True(verifier.CheckTKeyExpired(key));
            Assert.Equal(new DateTime(2020, 2, 15), verifier.TKeyGetExpireDate(key));
        }

        [Fact]
        public void TrialKeyRunsFromItsDateForItsDays()
        {
            string key = TrialKey(DateTime.UtcNow.Date, 30);
            var verifier = new RegKeyVerifier();

            Assert.True(verifier.CheckTKey(key));
            Assert.False(verifier.CheckTKeyExpired(key));
            Assert.InRange(verifier.TKeyValid().TotalDays, 29, 31);
        }

        [Fact]
        public void TamperedTrialKeyFailsTheCheckAndUnreadableOneCountsAsExpired()
        {
            string key = TrialKey(DateTime.UtcNow.Date, 30, hashOffset: 1);
            var verifier = new RegKeyVerifier();

            Assert.False(verifier.CheckTKey(key));
            Assert.True(verifier.CheckTKeyExpired("T6789"));
            Assert.True(verifier.CheckTKeyExpired("12345678"));
        }

        [Fact]
        public void FeatureKeysThatFailTheirCheckUnlockNothing()
        {
            var verifier = new RegKeyVerifier();
            verifier.SetValue(12345, 678, 4);
            string registrationKey = Version4Key(12345, 678, verifier.Hash);

            var decoded = new KeyDecode("F6789BF6789B,\nFXYXYFXYXY, T6789T6789", registrationKey);

            Assert.Equal(0, decoded.ClientLicenses);
            Assert.False(decoded.OCR);
            Assert.False(decoded.Workflow);
            Assert.All(AldenoFeatureKeyClientDecorator.FromKeys("F6789BF6789B,FXYXYFXYXY", registrationKey), k => Assert.False(k.IsValid));
        }

        #region Keys built by the verifier's rules
        /// <summary>
        /// Version 4: A holds the high parts (sequence 10 bits, hash 8, random 5) and B the low
        /// parts, each 23 bits dealt out round robin; then 7 digits each and the check digit.
        /// </summary>
        private static string Version4Key(int sequence, int random, int hash)
        {
            int a = Combine(new[] { sequence >> 10, hash >> 8, random >> 5 }, new[] { 10, 8, 5 });
            int b = Combine(new[] { sequence & 0x3FF, hash & 0xFF, random & 0x1F }, new[] { 10, 8, 5 });
            return WithCheckDigit("4" + a.ToString("D7") + b.ToString("D7"));
        }

        private static string WithCheckDigit(string body)
        {
            return body + new RegKeyVerifier().CalcLUHN(body, false);
        }

        /// <summary>
        /// The inverse of zBreakupAB: walks the bits from the top in the same order and puts each
        /// field's next bit there.
        /// </summary>
        private static int Combine(int[] values, int[] widths)
        {
            int[] left = (int[])widths.Clone();
            int bits = 0;
            foreach (int w in widths) bits += w;
            int result = 0;
            int field = 0;
            int position = bits - 1;
            while (bits > 0)
            {
                if ((values[field] & (1 << (left[field] - 1))) != 0)
                {
                    result |= 1 << position;
                }
                left[field]--;
                position--;
                bits--;
                if (bits > 0)
                {
                    do
                    {
                        field = (field + 1) % widths.Length;
                    }
                    while (left[field] == 0);
                }
            }
            return result;
        }

        private static string TrialKey(DateTime date, int validDays, int hashOffset = 0)
        {
            int month = date.Month, day = date.Day, year = date.Year;
            int hash = day * 29 + month * 5 + validDays * 4 + year + hashOffset;
            int hash2 = (month % 5) + day * 30 + validDays * 6 + year;
            int first = (month << 22) | (hash << 5) | validDays;
            int second = (hash2 << 18) | (year << 5) | day;
            return "T" + Digits(first) + "T" + Digits(second);
        }

        /// <summary>
        /// Base 24 in the verifier's alphabet, lowest digit first.
        /// </summary>
        private static string Digits(int n)
        {
            string digits = string.Empty;
            while (n > 0)
            {
                digits += RegKeyVerifier._codex[n % RegKeyVerifier._codeLength];
                n /= RegKeyVerifier._codeLength;
            }
            return digits;
        }
        #endregion
    }
}
