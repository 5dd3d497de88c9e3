// Stand-in for Mapsui (map component; not served by any registry here): features, the things drawn
// on a layer, with their named fields and styles.
using System.Collections.Generic;
using Mapsui.Styles;

namespace Mapsui
{
    public interface IFeature
    {
        ICollection<IStyle> Styles { get; }

        IEnumerable<string> Fields { get; }

        object this[string key] { get; set; }

        MRect Extent { get; }
    }
}

namespace Mapsui.Layers
{
    public class PointFeature : IFeature
    {
        readonly Dictionary<string, object> mFields = new Dictionary<string, object>();

        public PointFeature(MPoint point)
        {
            Point = point;
        }

        public MPoint Point { get; set; }

        public ICollection<IStyle> Styles { get; } = new List<IStyle>();

        public IEnumerable<string> Fields => mFields.Keys;

        public object this[string key]
        {
            get => mFields.TryGetValue(key, out var value) ? value : null;
            set => mFields[key] = value;
        }

        public MRect Extent => Point?.MRect;
    }
}
