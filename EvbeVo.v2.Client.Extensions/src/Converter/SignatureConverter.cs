using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Converter
{
    /// <summary>
    /// A drawn signature (the points of the signature pad) as it is stored in one text column:
    /// "x,y" per point, points separated by ';', numbers in invariant culture.
    /// </summary>
    public static class SignatureConverter
    {
        /// <summary>
        /// Stored text to points. Null or empty text gives no points.
        /// </summary>
        public static Point[] Convert(string signature)
        {
            if (string.IsNullOrWhiteSpace(signature))
            {
                return Array.Empty<Point>();
            }
            return signature.Split(';', StringSplitOptions.RemoveEmptyEntries)
                            .Select(p => p.Split(','))
                            .Select(xy => new Point(double.Parse(xy[0], CultureInfo.InvariantCulture),
                                                    double.Parse(xy[1], CultureInfo.InvariantCulture)))
                            .ToArray();
        }

        /// <summary>
        /// Points to stored text. No points gives an empty string, which the screens read as
        /// "not signed".
        /// </summary>
        public static string ConvertBack(Point[] points)
        {
            if (points == null || points.Length == 0)
            {
                return string.Empty;
            }
            return string.Join(";", points.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + "," +
                                                       p.Y.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
