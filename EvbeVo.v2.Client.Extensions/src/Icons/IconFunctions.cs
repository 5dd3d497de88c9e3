/*
 * Turns prefixed icon names ("fas-", "far-", "fab-", "md-") into a font family and a glyph string,
 * and wraps both in cached Xamarin.Forms FontImageSource objects. GetFontImage builds each source
 * from GetFont, which picks the font by prefix, and GetFontIcon, which looks up the lowercased
 * name in the matching icon collection. Font families can be overridden through application
 * resources, read by the ResDict indexer; otherwise built-in font paths are used.
 */
using EvbeVo.v2.Client.Extensions.Icons;
using Caliburn.Micro;
using Microsoft.Extensions.Caching.Memory;
using NLog;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Extensions.Icons
{
    public static class IconFunctions
    {
        private static IMemoryCache _memCache;

        private static ResDict FontDictionary { get; set; } = new ResDict();

        private class ResDict : Dictionary<string, string>
        {
            public ResDict() : base()
            { }

            /// <summary>
            /// Hides the base indexer, so it applies only through a ResDict reference such as
            /// FontDictionary; when no resource exists it returns the key itself, which GetFont
            /// treats as "not set".
            /// </summary>
            public new string this[string key]
            {
                get
                {
                    if (key == "fas-empty") return " ";

                    // Keys are matched in lowercase, so "MDFontFamily" is looked up as
                    // "mdfontfamily"; a non-string resource yields null.
                    if (Application.Current.Resources.TryGetValue(key?.ToLower(), out var value))
                        return value as string;

                    return key;
                }
            }

        }

        public static FontImageSource GetFontImage(string Icon)
        {
            // The cache is fetched from the IoC container on first use and kept afterwards.
            _memCache = _memCache ?? IoC.Get<IMemoryCache>();

            return _memCache.GetOrCreate($"FontImageSource_{Icon}",
                                           (c) =>
                                           {
                                               // Each icon name gets its own entry, dropped three
                                               // minutes after its last access.
                                               c.SlidingExpiration = TimeSpan.FromMinutes(3);
                                               return new FontImageSource
                                               {
                                                   FontFamily = GetFont(Icon),
                                                   Glyph = GetFontIcon(Icon)
                                               };
                                           });
        }

        public static string GetFontIcon(string Icon)
        {
            try
            {
                var glyph = ' ';

                // Prefix checks are case-sensitive while lookups use the lowercased name; a name
                // with none of these prefixes yields a single space.
                if (Icon.StartsWith("fas-"))
                {
                    glyph = FontAwesomeCollection.SolidIcons[Icon.ToLower()];
                }
                else if (Icon.StartsWith("far-"))
                {
                    glyph = FontAwesomeCollection.RegularIcons[Icon.ToLower()];
                }
                else if (Icon.StartsWith("fab-"))
                {
                    glyph = FontAwesomeCollection.BrandIcons[Icon.ToLower()];
                }
                else if (Icon.StartsWith("md-"))
                {
                    glyph = MaterialCollection.Icons[Icon.ToLower()];
                }
                return glyph.ToString();
            }
            catch (KeyNotFoundException e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
                // A known prefix with no matching entry is logged and gives an empty glyph.
                return "";
            }
        }

        public static string GetFont(string glyphName)
        {
            // "md-home" gives "md"; a name without '-' gives the whole name, which matches no case
            // and returns "".
            var split = glyphName.Split('-')[0];
            switch (split)
            {
                case "md":
                    // If no resource is defined, the indexer echoes the key back, so the bundled
                    // Material Icons font is used.
                    if (FontDictionary["MDFontFamily"] == "MDFontFamily") return "MaterialIcons-Regular.ttf#Material Icons";
                    return FontDictionary["MDFontFamily"];
                case "fas":
                    if (FontDictionary["FASFontFamily"] == "FASFontFamily") return "fa-solid-900.ttf#Font Awesome 5 Free Solid";
                    return FontDictionary["FASFontFamily"];
                case "far":
                    if (FontDictionary["FARFontFamily"] == "FARFontFamily") return "fa-regular-400.ttf#Font Awesome 5 Free Regular";
                    return FontDictionary["FARFontFamily"];
                case "fab":
                    if (FontDictionary["FABFontFamily"] == "FABFontFamily") return "fa-brands-400.ttf#Font Awesome 5 Brands Regular";
                    return FontDictionary["FABFontFamily"];
            }
            return "";
        }
    }
}
