// Stand-in for Mapsui (map component; not served by any registry here): points and boxes in map
// coordinates.
using System;

namespace Mapsui
{
    public class MPoint
    {
        public MPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public MRect MRect => new MRect(X, Y, X, Y);
    }

    public class MRect
    {
        public MRect(double minX, double minY, double maxX, double maxY)
        {
            MinX = Math.Min(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxX = Math.Max(minX, maxX);
            MaxY = Math.Max(minY, maxY);
        }

        public double MinX { get; }

        public double MinY { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        public double Width => MaxX - MinX;

        public double Height => MaxY - MinY;

        public MPoint Centroid => new MPoint(MinX + Width / 2, MinY + Height / 2);

        /// <summary>The smallest box holding this box and the other (this one when the other is null).</summary>
        public MRect Join(MRect other)
        {
            if (other == null)
                return this;
            return new MRect(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY), Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        }
    }
}
