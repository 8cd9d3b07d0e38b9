/*
 * Holds a subscription key's registration key, start and end dates, day counts and a validation
 * string, as public fields that KeyEncryption serializes to JSON and back.
 */
using System;

namespace SydeVio
{
    public class AldenoSubscriptonKey
    {
        public string RegKey;
        public DateTime InitiationDate;
        public DateTime ExpirationDate;
        public int InitiationDays;
        public int InitialWarningDays;
        public int FinalWarningDays;
        public string ValidationCheck;

        /// <summary>
        /// Parameterless, so JSON deserialization can build an instance.
        /// </summary>
        public AldenoSubscriptonKey() { }

        /// <summary>
        /// Sets every field except ValidationCheck, which Encode fills in.
        /// </summary>
        public AldenoSubscriptonKey(
            string regKey, 
            DateTime initiationDate,
            DateTime expirationDate,
            int initiationDays,
            int initialWarningDays,
            int finalWarningDays
            )
        {
            RegKey = regKey;
            InitiationDate = initiationDate;
            ExpirationDate = expirationDate;
            InitiationDays = initiationDays;
            InitialWarningDays = initialWarningDays;
            FinalWarningDays = finalWarningDays;
        }
    }
}
