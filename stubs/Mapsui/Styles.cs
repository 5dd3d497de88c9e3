// Stand-in for Mapsui (map component; not served by any registry here): the styles features are
// drawn with, and the registry of symbol bitmaps.
using System.Collections.Generic;

namespace Mapsui.Styles
{
    public interface IStyle
    {
    }

    public enum SymbolType
    {
        Ellipse,
        Rectangle,
        Triangle,
        Image,
    }

    public class Offset
    {
        public Offset(double x, double y, bool isRelative = false)
        {
            X = x;
            Y = y;
            IsRelative = isRelative;
        }

        public double X { get; }

        public double Y { get; }

        public bool IsRelative { get; }
    }

    public class SymbolStyle : IStyle
    {
        public static double DefaultWidth { get; set; } = 32;

        public static double DefaultHeight { get; set; } = 32;

        public int BitmapId { get; set; } = -1;

        public SymbolType SymbolType { get; set; }

        public double SymbolScale { get; set; } = 1;

        public Offset SymbolOffset { get; set; } = new Offset(0, 0);
    }

    public class LabelStyle : IStyle
    {
        public string Text { get; set; }
    }

    public class BitmapRegistry
    {
        readonly Dictionary<int, object> mBitmaps = new Dictionary<int, object>();
        int mNextId;

        public static BitmapRegistry Instance { get; } = new BitmapRegistry();

        /// <summary>Keeps the bitmap data (a stream) under a new id.</summary>
        public int Register(object bitmapData)
        {
            lock (mBitmaps)
            {
                var id = mNextId++;
                mBitmaps[id] = bitmapData;
                return id;
            }
        }
    }
}
