// Stand-in for Mapsui (map component; not served by any registry here): widgets drawn over the map.
namespace Mapsui.Widgets
{
    public interface IWidget
    {
        HorizontalAlignment HorizontalAlignment { get; set; }

        VerticalAlignment VerticalAlignment { get; set; }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Position,
        Stretch,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Position,
        Stretch,
    }

    public enum Alignment
    {
        Left,
        Center,
        Right,
    }
}

namespace Mapsui.Widgets.ScaleBar
{
    /// <summary>
    /// Keeps only the map and the alignments, and draws nothing; Mapsui's scale bar also has
    /// settings such as width, colours and units.
    /// </summary>
    public class ScaleBarWidget : IWidget
    {
        public ScaleBarWidget(Map map)
        {
            Map = map;
        }

        public Map Map { get; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Bottom;

        public Alignment TextAlignment { get; set; } = Alignment.Left;
    }
}
