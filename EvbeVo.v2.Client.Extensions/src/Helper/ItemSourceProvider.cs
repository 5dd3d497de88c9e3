/*
 * Supplies Syncfusion DataForm pickers with lists looked up by name in Sources, falling back to
 * the base provider for other names. Sources must be set before the first lookup.
 */
using System.Collections;
using System.Collections.Generic;
using Syncfusion.Data.Extensions;
using Syncfusion.XForms.DataForm;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public class ItemSourceProvider : SourceProvider
    {
        public Dictionary<string, List<string>> Sources { get; set; }

        public override IList GetSource(string sourceName)
        {
            if (!Sources.ContainsKey(sourceName))
                return base.GetSource(sourceName);

            IList source = Sources[sourceName];
            return source;
        }
    }
}
