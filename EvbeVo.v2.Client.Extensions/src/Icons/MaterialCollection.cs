using System.Collections.Generic;

namespace EvbeVo.v2.Client.Extensions.Icons
{
    /// <summary>
    /// Glyphs of the Material Icons font for the icon names the app uses ("md-home"): the name's
    /// code point in MaterialIcons-Regular.
    /// </summary>
    public static class MaterialCollection
    {
        public static readonly Dictionary<string, char> Icons = new Dictionary<string, char>
        {
            { "md-date-range", '\ue916' },
            { "md-help", '\ue887' },
            { "md-help-outline", '\ue8fd' },
            { "md-home", '\ue88a' },
            { "md-settings-remote", '\ue8b2' },
            { "md-today", '\ue8df' },
            { "md-view-week", '\ue8f3' },
        };
    }
}
