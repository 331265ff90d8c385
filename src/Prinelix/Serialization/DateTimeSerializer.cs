using System;
using System.Globalization;
using Prinelix.Serialization.Json;

namespace Prinelix.Serialization
{
    /// <summary>
    /// A DateTime as its round-trip ("o") string, which keeps every tick and the Kind.
    /// </summary>
    [CustomSerializerFor(typeof(DateTime))]
    public class DateTimeSerializer : ISerializer
    {
        public JObject Serialize(object instance)
        {
            return new JObject((object)((DateTime)instance).ToString("o", CultureInfo.InvariantCulture));
        }

        public object Deserialize(JObject data)
        {
            return DateTime.ParseExact(data.GetValue<string>(), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
