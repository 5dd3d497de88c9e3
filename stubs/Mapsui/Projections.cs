// Stand-in for Mapsui (map component; not served by any registry here): the spherical-mercator
// projection (EPSG:3857) that the predefined tile sources use.
using System;
using Mapsui.Extensions;

namespace Mapsui.Projections
{
    public static class SphericalMercator
    {
        public const double Radius = 6378137;
        const double D2R = Math.PI / 180;

        public static (double x, double y) FromLonLat(double lon, double lat)
        {
            var x = lon * D2R * Radius;
            var y = Math.Log(Math.Tan(Math.PI / 4 + lat * D2R / 2)) * Radius;
            return (x, y);
        }

        /// <summary>Projects a point whose X is the longitude and Y the latitude.</summary>
        public static MPoint FromLonLat(MPoint lonLat) => FromLonLat(lonLat.X, lonLat.Y).ToMPoint();
    }
}

namespace Mapsui.Extensions
{
    public static class PointExtensions
    {
        public static MPoint ToMPoint(this (double x, double y) point) => new MPoint(point.x, point.y);
    }
}
