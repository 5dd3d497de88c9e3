// Stand-in for Mapsui.UI.Forms (map control for Xamarin.Forms; not served by any registry here):
// a pin on a MapView, drawn through its point feature at the projected position.
using Mapsui.Layers;
using Mapsui.Projections;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class Pin
    {
        Position mPosition;

        public Pin(MapView mapView)
        {
            MapView = mapView;
            Feature = new PointFeature(SphericalMercator.FromLonLat(mPosition.ToMapsui()));
        }

        public MapView MapView { get; }

        public PointFeature Feature { get; }

        public Position Position
        {
            get => mPosition;
            set
            {
                mPosition = value;
                Feature.Point = SphericalMercator.FromLonLat(value.ToMapsui());
            }
        }

        public string Label
        {
            get => Feature["Label"] as string;
            set => Feature["Label"] = value;
        }

        public Color Color { get; set; } = Color.Red;

        public float Scale { get; set; } = 1;

        public object Tag { get; set; }
    }
}
