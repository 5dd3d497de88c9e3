/*
 * The constructor sets a new ConnectorConfiguration and a MergeConfig pair keyed by a fixed parsed
 * timestamp, so neither starts null. SyncableDocumentTypes does start null.
 */
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class PdaConfig
    {
        public PdaConfig()
        {
            ConnectorConfig = new ConnectorConfiguration();
            MergeConfig = new KeyValuePair<DateTime, MergeConfig>(DateTime.Parse("2019-07-03T09:54:28"), new MergeConfig());
        }
        public ConnectorConfiguration ConnectorConfig { get; set; }

        public KeyValuePair<DateTime, MergeConfig> MergeConfig { get; set; }

        public List<Guid> SyncableDocumentTypes { get; set; }
    }
}
