// Stand-in for Syncfusion.Data (Syncfusion.Data.Portable): a group of a data view, with the summary
// values worked out for its records; the group caption converter shows them.
using System.Collections.Generic;

namespace Syncfusion.Data
{
    public class Group
    {
        public object Key { get; set; }

        public List<object> Records { get; } = new List<object>();

        public SummaryRecordEntry SummaryDetails { get; set; }
    }

    public class SummaryRecordEntry
    {
        /// <summary>Caption format: {Key} is the group key, {Name} a summary value by its name.</summary>
        public string Title { get; set; }

        public object Key { get; set; }

        public Dictionary<string, object> SummaryValues { get; } = new Dictionary<string, object>();
    }

    /// <summary>The records a data grid shows, in their order.</summary>
    public interface ICollectionViewAdv
    {
        System.Collections.IEnumerable SourceCollection { get; }
    }
}
