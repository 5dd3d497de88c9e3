/*
 * Holds three static tables that turn an icon name into the single character that draws it. The
 * key's prefix matches its table: fas- names are in SolidIcons and far- names in RegularIcons. The
 * tables are built once, when the class is first used, and are independent of each other, so a
 * lookup in one never finds a name stored in another. A character must be drawn in the font of the
 * table it came from, because the same character can appear in both the solid and the regular
 * table.
 */
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Extensions.Icons
{
    /// <summary>
    /// Glyphs of the Font Awesome 5 Free fonts for the icon names the app uses ("fas-save"):
    /// the name's code point in fa-solid-900 (SolidIcons), fa-regular-400 (RegularIcons) or the
    /// brands font (BrandIcons).
    /// </summary>
    public static class FontAwesomeCollection
    {
        /// <summary>
        /// Keys use the default case-sensitive ordinal comparer, so a name must match exactly:
        /// "fas-Save" is not found. The indexer throws KeyNotFoundException for an unknown name,
        /// while TryGetValue returns false. Each key may appear only once. A duplicate in this
        /// initializer makes Add throw, which fails static initialization, so any later use of the
        /// class throws TypeInitializationException. Values may repeat.
        /// </summary>
        public static readonly Dictionary<string, char> SolidIcons = new Dictionary<string, char>
        {
            { "fas-empty", ' ' }, // an empty place where a list expects an icon
            { "fas-arrow-left", '\uf060' },
            { "fas-arrow-right", '\uf061' },
            { "fas-back", '\uf060' }, // no icon of that name: the left arrow
            { "fas-ban", '\uf05e' },
            { "fas-barcode", '\uf02a' },
            { "fas-bars", '\uf0c9' },
            { "fas-calendar-alt", '\uf073' },
            { "fas-camera", '\uf030' },
            { "fas-camera-retro", '\uf083' },
            { "fas-car", '\uf1b9' },
            { "fas-chart-bar", '\uf080' },
            { "fas-check", '\uf00c' },
            { "fas-clone", '\uf24d' },
            { "fas-cloud-download-alt", '\uf381' },
            { "fas-comment", '\uf075' },
            { "fas-copy", '\uf0c5' },
            { "fas-database", '\uf1c0' },
            { "fas-edit", '\uf044' },
            { "fas-ellipsis-v", '\uf142' },
            { "fas-exchange-alt", '\uf362' },
            { "fas-exclamation-triangle", '\uf071' },
            { "fas-file", '\uf15b' },
            { "fas-file-archive", '\uf1c6' },
            { "fas-file-pdf", '\uf1c1' },
            { "fas-file-word", '\uf1c2' },
            { "fas-filter", '\uf0b0' },
            { "fas-fire-alt", '\uf7e4' },
            { "fas-folder", '\uf07b' },
            { "fas-history", '\uf1da' },
            { "fas-image", '\uf03e' },
            { "fas-info-circle", '\uf05a' },
            { "fas-lightbulb", '\uf0eb' },
            { "fas-map", '\uf279' },
            { "fas-map-marker", '\uf041' },
            { "fas-minus", '\uf068' },
            { "fas-money-check-alt", '\uf53d' },
            { "fas-paper-plane", '\uf1d8' },
            { "fas-paste", '\uf0ea' },
            { "fas-pen", '\uf304' },
            { "fas-people-carry", '\uf4ce' },
            { "fas-phone", '\uf095' },
            { "fas-plus", '\uf067' },
            { "fas-plus-square", '\uf0fe' },
            { "fas-question", '\uf128' },
            { "fas-save", '\uf0c7' },
            { "fas-search-location", '\uf689' },
            { "fas-sort", '\uf0dc' },
            { "fas-spinner", '\uf110' },
            { "fas-star", '\uf005' },
            { "fas-star-half", '\uf089' },
            { "fas-step-backward", '\uf048' },
            { "fas-step-forward", '\uf051' },
            { "fas-stopwatch", '\uf2f2' },
            { "fas-sync", '\uf021' },
            { "fas-tags", '\uf02c' },
            { "fas-tasks", '\uf0ae' },
            { "fas-times", '\uf00d' },
            { "fas-trash", '\uf1f8' },
            { "fas-trash-alt", '\uf2ed' },
            { "fas-tree", '\uf1bb' },
            { "fas-uncheck", '\uf00d' }, // no icon of that name: the cross of fas-times
            { "fas-users", '\uf0c0' },
            { "fas-wifi", '\uf1eb' },
            { "fas-wrench", '\uf0ad' },
        };

        public static readonly Dictionary<string, char> RegularIcons = new Dictionary<string, char>
        {
            { "far-calendar-plus", '\uf271' },
            { "far-copy", '\uf0c5' },
            { "far-edit", '\uf044' },
            { "far-envelope", '\uf0e0' },
            { "far-file-code", '\uf1c9' },
            { "far-folder", '\uf07b' },
            { "far-plus-square", '\uf0fe' },
            { "far-sticky-note", '\uf249' },
            { "far-trash-alt", '\uf2ed' },
        };

        /// <summary>
        /// This table starts empty, so every lookup of a brand name fails until entries are added.
        /// Readonly fixes only the reference, so an Add at run time changes the table for every
        /// caller.
        /// </summary>
        public static readonly Dictionary<string, char> BrandIcons = new Dictionary<string, char>();
    }
}
