// Stand-in for Xamarin.Essentials.Geolocation, Location and GeolocationRequest (the served package
// throws on this host). The host has no GPS: the position is the one the environment variable
// EVBEVO_LOCATION gives as "latitude,longitude" (invariant culture); without it there is none (null).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Timeout = timeout;
            DesiredAccuracy = accuracy;
        }

        public TimeSpan Timeout { get; set; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }
    }

    public static class Geolocation
    {
        static Location Read()
        {
            var value = Environment.GetEnvironmentVariable("EVBEVO_LOCATION");
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var parts = value.Split(',');
            return new Location(
                double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Read());

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Read());
    }
}
