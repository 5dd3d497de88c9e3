// Stand-in for Mapsui.UI.Forms (map control for Xamarin.Forms; not served by any registry here):
// a pin on a MapView, drawn through its point feature at the projected position. Like the real pin
// it is a BindableObject: a change of its properties is announced.
using Mapsui.Layers;
using Mapsui.Projections;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class Pin : BindableObject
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
                OnPropertyChanged();
            }
        }

        public string Label
        {
            get => Feature["Label"] as string;
            set
            {
                Feature["Label"] = value;
                OnPropertyChanged();
            }
        }

        Color mColor = Color.Red;
        float mScale = 1;
        object mTag;

        public Color Color
        {
            get => mColor;
            set { mColor = value; OnPropertyChanged(); }
        }

        public float Scale
        {
            get => mScale;
            set { mScale = value; OnPropertyChanged(); }
        }

        public object Tag
        {
            get => mTag;
            set { mTag = value; OnPropertyChanged(); }
        }
    }
}
