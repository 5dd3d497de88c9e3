/*
 * Maps a byte array to a Base64 string for storage and decodes that string back on read, as one EF
 * Core value converter; every read of the property builds a new converter instance.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace EvbeVo.v2.Client.Data.Converters
{
    public class ByteArrayToStringConverter
    {
        public static ValueConverter<byte[], string> ByteArrayConverter
        {
            get => new ValueConverter<byte[], string>(
                guid => ConvertBytesToString(guid),
                unix => ConvertStringToBytes(unix)
            );
        }
        private static string ConvertBytesToString(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        private static byte[] ConvertStringToBytes(string bytesString)
        {
            // Text that is not valid Base64 makes this throw a FormatException, so stored values
            // must come from the forward conversion.
            byte[] data = Convert.FromBase64String(bytesString);


            return data;
        }
    }
}
