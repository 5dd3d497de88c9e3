/*
 * Stores dates as fractional Unix seconds through EF Core value converters, for both DateTime and
 * DateTimeOffset. Writes normalise to UTC and subtract the 1970 epoch; reads add the seconds back
 * to that epoch. The DateTimeOffset path reuses the DateTime helpers, and null passes through in
 * both directions.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace EvbeVo.v2.Client.Data.Converters
{
    static class UnixDateConverter
    {
        public static ValueConverter<DateTimeOffset?, double?> DateTimeOffsetConverter
        {
            get => new ValueConverter<DateTimeOffset?, double?>(
                dateTime => ConvertDateTimeOffsetToUnix(dateTime),
                unix => ConvertUnixToDateTimeOffset(unix)
            );
        }
        public static ValueConverter<DateTime?, double?> DateTimeConverter
        {
            get => new ValueConverter<DateTime?, double?>(
                dateTime => ConvertDateToUnix(dateTime),
                unix => ConvertUnixToDate(unix)
            );
        }

        private static double? ConvertDateToUnix(DateTime? dateTime)
        {
            if (dateTime == null)
                return null;

            // An Unspecified kind is taken as already UTC; without this, ToUniversalTime would
            // treat it as local time and shift it.
            if (dateTime.Value.Kind == DateTimeKind.Unspecified)
                dateTime = DateTime.SpecifyKind(dateTime.Value, DateTimeKind.Utc);
            
            // Rounding to three decimals keeps millisecond precision; for example 2000-01-01
            // 00:00:00.5 UTC stores as 946684800.5.
            return Math.Round((dateTime.Value.ToUniversalTime() - epoch).TotalSeconds, 3); // [ms]
        }

        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static DateTime? ConvertUnixToDate(double? unix)
        {
            if (unix == null)
                return null;

            // The result always has Kind Utc, whatever kind was written.
            return epoch.AddSeconds(unix.Value);
        }

        private static double? ConvertDateTimeOffsetToUnix(DateTimeOffset? dateTimeOffset)
        {
            if (dateTimeOffset == null)
                return null;

            // The UTC instant is used, so the offset is applied before the value is stored.
            return ConvertDateToUnix(dateTimeOffset.Value.UtcDateTime);
        }

        private static DateTimeOffset? ConvertUnixToDateTimeOffset(double? unix)
        {
            if (unix == null)
                return null;

            // Built from a UTC DateTime, the offset is always +00:00; the offset written
            // originally is not restored, only the instant.
            return new DateTimeOffset(ConvertUnixToDate(unix).Value);
        }
    }
}
