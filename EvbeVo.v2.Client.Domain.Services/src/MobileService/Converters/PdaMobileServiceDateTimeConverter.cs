/*
 * JSON date converter for the mobile service that writes dates in local time with a seven-digit
 * fraction and an offset, and reads them back as UTC.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace EvbeVo.v2.Client.Domain.Services.MobileService.Converters {
    public class PdaMobileServiceDateTimeConverter : IsoDateTimeConverter {
        public PdaMobileServiceDateTimeConverter() {
            this.Culture = CultureInfo.CurrentCulture;
            this.DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffzzz";
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            object value = base.ReadJson(reader, objectType, existingValue, serializer);

            if (value != null) {
                if (value is DateTime) {
                    // Parsed DateTime values are returned in UTC; local or unspecified kinds are
                    // treated as local time by ToUniversalTime.
                    return ((DateTime)value).ToUniversalTime();
                } else if (value is DateTimeOffset) {
                    return new DateTimeOffset((DateTime)reader.Value).ToUniversalTime();
                }
            }

            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // Offsets become local clock time, and ToLocalTime treats Utc and Unspecified values
            // as UTC, so the written offset is the device's.
            DateTime date = value is DateTime ? ((DateTime)value) : ((DateTimeOffset)value).LocalDateTime;
            base.WriteJson(writer, date.ToLocalTime(), serializer);
        }
    }
}
