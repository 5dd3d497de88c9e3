/*
 * Static helpers for the client: numbered codes that keep a text prefix and zero padding, stream
 * reading, time zone and clock access, list scrolling, value joining, server checks, map
 * launching, labels, MD5 hashing, stamping text on photos, text color choice and enum parsing.
 * Most stand alone. GetNumbers relies on DeterminePrefix to split its input, and
 * CheckServerConnection relies on IsReachable for its answer.
 */
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.Extensions.Helper;
using Newtonsoft.Json;
using NodaTime;
using SkiaSharp;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfTreeView.XForms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public static class Functions
    {
        /// <summary>
        /// Produces the count codes that follow the given one, keyed 1 to count, keeping the prefix
        /// and width. For "AB007" with count 3, DeterminePrefix gives ("AB00", 2), start is 7 and
        /// pref2 becomes "AB". The loop then yields "AB008", "AB009" and "AB010", because reaching
        /// two digits drops one padding zero. A count of zero or less gives an empty dictionary.
        /// </summary>
        public static Dictionary<int, string>? GetNumbers(string stringCountingString, int count)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();

            // Counts the decimal digits of c, with 0 taken as one digit: 9 gives 1 and 10 gives 2.
            Func<int, double> decimalFunc = (c) => (c != 0) ? Math.Floor(Math.Log10(c) + 1) : 1;

            var (prefix, decimalCount) = DeterminePrefix(stringCountingString);

            if (string.IsNullOrWhiteSpace(stringCountingString))
            {
                stringCountingString = "";
            }

            // When the text after the prefix does not parse, as for "ABC", start stays 0 and the
            // codes become "ABC1", "ABC2", and so on.
            int.TryParse(prefix.Length > 0 ? stringCountingString.Substring(prefix.Length, stringCountingString.Length - prefix.Length) : stringCountingString, out int start);

            var pref2 = prefix;

            // The padding zeros are cut from the prefix and rebuilt for each number below, so they
            // can shrink as the number gains digits.
            if (pref2.EndsWith("0"))
            {
                pref2 = prefix.Substring(0, prefix.Length - decimalCount);
            }

            int prevInt = start;
            for (int i = start + 1; i < count + start + 1; i++)
            {
                if (decimalFunc(i) > decimalFunc(prevInt) && decimalCount > 0)
                {
                    decimalCount--;
                }
                string zeroes = new string(Enumerable.Range(0, decimalCount).Select((c) => '0').ToArray());
                string res = $"{pref2}{zeroes}{(i)}";
                // When the input starts with "0", each code is left-padded with zeros to at least
                // the input's length; "0099" with count 2 gives "0100" and "0101".
                if (stringCountingString.StartsWith("0"))
                {
                    res = res.PadLeft(stringCountingString.Length, '0');
                }
                prevInt = i;

                result.Add(i - start, res);
            }
            return result;
        }

        /// <summary>
        /// Splits a code into its text-plus-padding prefix and its count of padding zeros. It scans
        /// back over the trailing digits, then forward over zeros while leaving the last digit as
        /// the number. "AB007" and "AB000" both give ("AB00", 2). Input not ending in a digit is
        /// returned whole with 0, and null or empty gives ("", 0).
        /// </summary>
        public static (string, int) DeterminePrefix(string input)
        {
            if (input == null || input.Length == 0)
            {
                return ("", 0);
            }
            if (!char.IsDigit(input[input.Length - 1]))
            {
                return (input, 0);
            }
            // When every character is a digit the scan ends at -1, so the zero count below starts
            // at the first character.
            int i = input.Length - 1;

            for (; i >= 0; i--)
            {
                if (!char.IsDigit(input[i]))
                {
                    break;
                }
            }

            if (i == 0 && char.IsDigit(input[0]))
            {
                return (input, 0);
            }

            int decimalCount = 0;

            while (input[i + 1] == '0' && input.Length != i + 2)
            {
                i++;
                decimalCount++;
                continue;
            }

            return (input.Substring(0, i + 1), decimalCount);
        }

        /// <summary>
        /// Copies the stream from its current position to its end in 16 KB chunks and returns the
        /// bytes. The stream is neither rewound nor closed here.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static DateTimeZone GetTimeZone()
        {
            return DateTimeZoneProviders.Tzdb["Europe/Amsterdam"];
        }

        public static Instant GetCurrentDateTimeIsh()
        {
            return NodaTime.SystemClock.Instance.GetCurrentInstant();
        }

        /// <summary>
        /// Scrolls to the item whose selector text starts with the character closest in code to
        /// letter's first character, so matching is case-sensitive. On a tie the earlier item wins
        /// because of &lt;=, so "M" between "L" and "N" picks whichever comes first. Items with a
        /// null selector are skipped.
        /// </summary>
        public static void ScrollToJumpListLetter<T>(ListView lv, string letter, Func<T, string?> selector) where T : class
        {
            if (lv?.ItemsSource == null || !lv.ItemsSource.OfType<T>().Any())
            {
                return;
            }
            int intSearch = letter[0];
            var closest = lv.ItemsSource.OfType<T>().Where(c => selector(c) != null).Select(c => new { fi = (int)selector(c)[0], c }).Aggregate((x, y) => Math.Abs(x.fi - intSearch) <= Math.Abs(y.fi - intSearch) ? x : y)?.c;
            if (closest != null)
            {
                // Whether the scroll is animated comes from the ScrollEffectJumpList preference,
                // which is off by default.
                lv.ScrollTo(closest, ScrollToPosition.Start, Preferences.Get("ScrollEffectJumpList", false));
            }
        }

        /// <summary>
        /// Joins the remaining values with the delimiter: Agregate(", ", "a", null, " ", 3) gives
        /// "a, 3", and no values left gives empty text.
        /// </summary>
        public static string Agregate(string delimiter, params object[] objects)
        {
            if (objects == null)
            {
                return "";
            }
            // Remove null
            objects = objects.Where(x => x != null).ToArray();

            // Remove empty strings
            objects = objects.Where(x => !(x is string str) || !string.IsNullOrWhiteSpace(str)).ToArray();

            if (objects.Any())
            {
                return objects.Select(x => x.ToString()).Aggregate((c, v) => c + delimiter + v);
            }
            return "";
        }

        /// <summary>
        /// Sends a synchronous HEAD request that can block the caller for up to Timeout.
        /// </summary>
        public static bool IsReachable(string Url, TimeSpan Timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Timeout = Timeout.TotalMilliseconds.ToInt32();
            request.Method = "HEAD";

            try
            {
                // GetResponse throws WebException for error statuses. In that path a 404 or 401
                // counts as reachable, so timeouts and connection failures give false.
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK ||
                           response.StatusCode == HttpStatusCode.NotFound ||
                           response.StatusCode == HttpStatusCode.Unauthorized;
            }
            catch (WebException ex)
            {
                // Http Status code 404 for URLS which dont exist for the server but the server it self exists, 401 for URLS that need a login
                return (ex.Response as HttpWebResponse)?.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.Unauthorized;
            }
        }

        /// <summary>
        /// Probes the server with IsReachable, which can block for 15 seconds, and then requests
        /// /api/Version. Every path returns the probe's result; an unsuccessful version response
        /// only has its body written to debug output.
        /// </summary>
        public static async Task<bool> CheckServerConnection(string SyncURL)
        {
            bool serverReachable;
            serverReachable = Functions.IsReachable(SyncURL, new TimeSpan(0, 0, 15));

            try
            {
                using var client = new HttpClient(new EncodingExtensionHandler());
                client.BaseAddress = new Uri(SyncURL);
                HttpResponseMessage response = await client.GetAsync("/api/Version");

                if (response.IsSuccessStatusCode)
                {
                    if (int.TryParse(await response.Content.ReadAsStringAsync(), out int version))
                    {
                        return serverReachable;
                    }
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
                return serverReachable;
            }
            return serverReachable;
        }

        /// <summary>
        /// Opens the platform's maps app on a search for the address. iOS and Android escape it
        /// with WebUtility.UrlEncode, which turns spaces into '+', while UWP uses
        /// Uri.EscapeDataString, which gives %20. Other platforms open a bare geo:0,0 URI.
        /// </summary>
        public static void OpenMaps(string address)
        {
            string url = "geo:0,0";

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    url = $"http://maps.apple.com/?q={System.Net.WebUtility.UrlEncode(address)}";
                    break;

                case Device.Android:
                    url = $"geo:0,0?q={System.Net.WebUtility.UrlEncode(address)}";
                    break;

                case Device.UWP:
                    url = $"bingmaps:?where={Uri.EscapeDataString(address)}";
                    break;
            }

            // The task is not awaited, so the method returns before the launch completes.
            Launcher.OpenAsync(new Uri(url));
        }

        /// <summary>
        /// Creates a Label whose Text is bound to the binding and, when a layout is given, appends
        /// it to that layout's children.
        /// </summary>
        public static Label MakeDisplayLabel(Binding binding, Layout<View> AddToLayout = null)
        {
            Label label = new Label();

            label.SetBinding(Label.TextProperty, binding);

            AddToLayout?.Children.Add(label);

            return label;
        }

        /// <summary>
        /// Returns the MD5 digest of the UTF-8 bytes as 32 uppercase hex characters, or empty text
        /// for null, empty or whitespace input.
        /// </summary>
        public static string CalculateMD5Hash(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return "";
            }

            // step 1, calculate MD5 hash from input
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Draw a string on a picture
        /// </summary>
        public static byte[] EditImage(string path, string drawString)
        {
            try
            {
                // Halves the photo's width and height, so 4000x3000 becomes 2000x1500, then writes
                // drawString in red at size 54 near the top-left and returns JPEG bytes at quality
                // 90.
                float scale = 0.5f;
                using (SKBitmap original = SKBitmap.Decode(path))
                using (SKBitmap scaledBmp = new SKBitmap((int)Math.Round(original.Width * scale), (int)Math.Round(original.Height * scale), original.ColorType, original.AlphaType))
                using (SKCanvas canvas = new SKCanvas(scaledBmp))
                using (SKTypeface tf = SKTypeface.FromFamilyName("Arial"))
                using (SKPaint paint = new SKPaint { Typeface = tf, TextSize = 54, Color = new SKColor(System.Drawing.Color.Red.A, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B), IsAntialias = true })
                {
                    // The scale applies only while the original is drawn, so the text position and
                    // size are in pixels of the smaller bitmap.
                    canvas.SetMatrix(SKMatrix.MakeScale(scale, scale));
                    canvas.DrawBitmap(original, 0, 0);
                    canvas.ResetMatrix();
                    canvas.DrawText(drawString, 5, 70, paint);
                    canvas.Flush();

                    using (var stream = SKImage.FromBitmap(scaledBmp))
                    using (var data = stream.Encode(SKEncodedImageFormat.Jpeg, 90))
                    {
                        return data.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Weights 0-255 channels by 0.299, 0.587 and 0.114 and picks black text when the result is
        /// above 150. White gives 255 and black text, yellow (1,1,0) gives 226 and black text, and
        /// grey at 0.5 gives 128 and white text.
        /// </summary>
        public static Color IdealTextColor(Color bg)
        {
            try
            {
                var nThreshold = 105;
                var bgDelta = Convert.ToInt32((bg.R * 255) * 0.299 + (bg.G * 255) * 0.587 + (bg.B * 255) * 0.114);

                return ((255 - bgDelta) < nThreshold) ? Color.Black : Color.White;
            }
            catch
            {
                return Color.Black;
            }
        }

        // To avoid Enum.TryParse being unable to convert an enum by casting it to object first.
        public static TEnum Parse<TEnum>(object value, TEnum defaultVal) where TEnum : struct
        {
            // Works from the value's text, so a name string, a numeric string or an enum member
            // with the same name all parse. Null or unparsable text returns defaultVal.
            return Enum.TryParse(value?.ToString(), out TEnum result) ? result : defaultVal;
        }

        public static TEnum[] GetValues<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToArray();
        }
    }
}
