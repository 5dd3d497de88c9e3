/*
 * A display text with a Guid key, a string key or both. Each constructor sets only the keys it
 * takes, so an unset Key1 stays Guid.Empty and an unset Key2 stays null.
 */
using System;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class SourceItem
    {
        public Guid Key1 { get; set; }
        public string Key2 { get; set; }
        public string Display { get; set; }

        public SourceItem() { }

        public SourceItem(Guid key1, string display)
        {
            Key1 = key1;
            Display = display;
        }

        public SourceItem(string key2, string display)
        {
            Key2 = key2;
            Display = display;
        }

        public SourceItem(Guid key1, string key2, string display)
        {
            Key1 = key1;
            Key2 = key2;
            Display = display;
        }
    }
}
