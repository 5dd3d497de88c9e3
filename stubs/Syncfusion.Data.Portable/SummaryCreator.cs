// Stand-in for Syncfusion.Data (Syncfusion.Data.Portable): turns a group's summary values into the
// caption text of its row.
using System.Linq;

namespace Syncfusion.Data
{
    public static class SummaryCreator
    {
        /// <summary>
        /// The row's Title with {Key} and each {Name} filled in; without a Title, "Key: name value, ...".
        /// A column name given limits the text to that summary value.
        /// </summary>
        public static string GetSummaryDisplayTextForRow(SummaryRecordEntry summaryRecord, ICollectionViewAdv view, string column)
        {
            if (summaryRecord == null)
                return null;

            if (column != null)
                return summaryRecord.SummaryValues.TryGetValue(column, out var value) ? value?.ToString() : string.Empty;

            if (summaryRecord.Title == null)
            {
                var values = summaryRecord.SummaryValues.Select(x => x.Key + " " + x.Value);
                return string.Join(", ", new[] { summaryRecord.Key?.ToString() }.Concat(values).Where(x => !string.IsNullOrEmpty(x)));
            }

            var text = summaryRecord.Title.Replace("{Key}", summaryRecord.Key?.ToString());
            foreach (var summaryValue in summaryRecord.SummaryValues)
                text = text.Replace("{" + summaryValue.Key + "}", summaryValue.Value?.ToString());
            return text;
        }
    }
}
