// Stand-in for Mapsui.UI.Forms (map control for Xamarin.Forms; not served by any registry here):
// the layer that marks the device's own position on a MapView.
using System.Collections.Generic;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.UI.Forms;

namespace Mapsui.UI.Objects
{
    public class MyLocationLayer : MemoryLayer
    {
        readonly PointFeature mFeature;

        public MyLocationLayer(MapView mapView) : base("MyLocation")
        {
            MapView = mapView;
            mFeature = new PointFeature(SphericalMercator.FromLonLat(MyLocation.ToMapsui()));
            Features = new List<IFeature> { mFeature };
        }

        public MapView MapView { get; }

        public Position MyLocation { get; private set; }

        /// <summary>Moves the marker; nothing is animated on this host.</summary>
        public void UpdateMyLocation(Position newLocation, bool animated = true)
        {
            MyLocation = newLocation;
            mFeature.Point = SphericalMercator.FromLonLat(newLocation.ToMapsui());
        }
    }
}
