/*
 * Supplies EF Core value converters that store Guids as text, one for nullable and one for
 * non-nullable properties. Both share the Guid-to-string step, and each property read builds a new
 * converter.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace EvbeVo.v2.Client.Data.Converters
{
    static class GuidStringConverter
    {
        public static ValueConverter<Guid?, string> NullableGuidConverter
        {
            get => new ValueConverter<Guid?, string>(
                guid => ConvertGuidToString(guid),
                unix => ConvertStringToNullableGuid(unix)
            );
        }
        public static ValueConverter<Guid, string> GuidConverter
        {
            get => new ValueConverter<Guid, string>(
                guid => ConvertGuidToString(guid),
                unix => ConvertStringToGuid(unix)
            );
        }

        /// <summary>
        /// Shared by both converters; a non-nullable Guid is implicitly widened to Guid? here, so
        /// only the nullable converter can produce null.
        /// </summary>
        private static string ConvertGuidToString(Guid? guid)
        {
            if (guid == null)
                return null;

            return guid.ToString();
        }

        private static Guid ConvertStringToGuid(string guidString)
        {
            // A null column read into a non-nullable Guid becomes Guid.Empty instead of failing.
            if (guidString == null)
                return Guid.Empty;

            // Unparseable text throws a FormatException.
            return new Guid(guidString);
        }

        private static Guid? ConvertStringToNullableGuid(string guidString)
        {
            if (guidString == null)
                return null;


            return new Guid(guidString);
        }


    }
}
