// Stand-in for Mapsui.UI.Forms (map control for Xamarin.Forms; not served by any registry here):
// a position in degrees.
namespace Mapsui.UI.Forms
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>The position as a Mapsui point in degrees: X the longitude, Y the latitude.</summary>
        public MPoint ToMapsui() => new MPoint(Longitude, Latitude);
    }
}
