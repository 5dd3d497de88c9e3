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

        public override bool Equals(object obj) => obj is Position other && other.Latitude == Latitude && other.Longitude == Longitude;

        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }
}
