/*
 * Newtonsoft date converter that writes whole seconds followed by the fixed text ".000Z".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
	[DataContract(Name = "DateUtcConverter", Namespace = "ServerTask")]
	public class DateUtcConverter : IsoDateTimeConverter
    {
        public DateUtcConverter()
        {
            // "000" and "Z" are literal characters here, so a time at 750 ms still prints ".000Z".
            DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.000Z";
        }
    }
}
