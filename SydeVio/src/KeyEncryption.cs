/*
 * Encode derives a check code from the key's dates, initiation days and registration key, stores
 * it on the object, then turns the object into JSON, ASCII bytes and Base64; Decode reverses those
 * last three steps.
 */
using System.Text;
using System;

namespace SydeVio
{
    public class KeyEncryption
    {
        private long randDiv = 56458;

        private long GetDateValue(DateTime dateTime)
        {
            // Sums the parts, so 2024-03-05 gives 2032.
            return dateTime.Year + dateTime.Month + dateTime.Day;
        }

        private string GetValidationCheck(AldenoSubscriptonKey aldenoSubscriptonKey)
        {
            var initDateValue = GetDateValue(aldenoSubscriptonKey.InitiationDate);
            var expDateValue = GetDateValue(aldenoSubscriptonKey.ExpirationDate);
            var initDays = (long)aldenoSubscriptonKey.InitiationDays;
            // Throws unless RegKey parses as a whole number within long's range.
            var regKey = long.Parse(aldenoSubscriptonKey.RegKey);
            // Integer division truncates, and an InitiationDays of 0 yields "0".
            string checkCode = (initDateValue * expDateValue * initDays * regKey / randDiv).ToString();
            return checkCode;
        }


        public string Encode(AldenoSubscriptonKey aldenoSubscriptonKey)
        {
            // Overwrites ValidationCheck on the caller's object.
            aldenoSubscriptonKey.ValidationCheck = GetValidationCheck(aldenoSubscriptonKey);
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(aldenoSubscriptonKey);
            var encodedBuffer = System.Text.Encoding.ASCII.GetBytes(jsonString);
            return System.Convert.ToBase64String(encodedBuffer);
        }

        public AldenoSubscriptonKey Decode(string encodedKey)
        {
            // Throws FormatException when the input isn't valid Base64.
            var decodedBuffer = System.Convert.FromBase64String(encodedKey);
            var jsonString = System.Text.Encoding.ASCII.GetString(decodedBuffer);
            var setupObj = Newtonsoft.Json.JsonConvert.DeserializeObject<AldenoSubscriptonKey>(jsonString);
            return setupObj;
        }
    }
}
