// Stand-in for Mapsui (map component; not served by any registry here): the map with its layers and
// widgets, and the navigator that keeps the part of the map in view.
using System.Collections.Generic;
using System.Linq;
using Mapsui.Layers;
using Mapsui.Widgets;

namespace Mapsui
{
    public class Map
    {
        public string CRS { get; set; }

        public LayerCollection Layers { get; } = new LayerCollection();

        public List<IWidget> Widgets { get; } = new List<IWidget>();

        public Navigator Navigator { get; } = new Navigator();

        /// <summary>The box around all layers; null while no layer has an extent.</summary>
        public MRect Extent
        {
            get
            {
                MRect extent = null;
                foreach (var layer in Layers.ToList())
                    extent = layer.Extent?.Join(extent) ?? extent;
                return extent;
            }
        }
    }

    /// <summary>What is in view: the centre in map coordinates, map units per pixel, size in pixels.</summary>
    public readonly struct Viewport
    {
        public Viewport(double centerX, double centerY, double resolution, double width, double height)
        {
            CenterX = centerX;
            CenterY = centerY;
            Resolution = resolution;
            Width = width;
            Height = height;
        }

        public double CenterX { get; }

        public double CenterY { get; }

        public double Resolution { get; }

        public double Width { get; }

        public double Height { get; }

        public MPoint WorldToScreen(double x, double y) =>
            new MPoint((x - CenterX) / Resolution + Width / 2, (CenterY - y) / Resolution + Height / 2);
    }

    public class Navigator
    {
        public Viewport Viewport { get; private set; } = new Viewport(0, 0, 1, 0, 0);

        /// <summary>The map control's size in pixels.</summary>
        public void SetSize(double width, double height)
        {
            var v = Viewport;
            Viewport = new Viewport(v.CenterX, v.CenterY, v.Resolution, width, height);
        }

        /// <summary>Centres on the box and takes the resolution at which the whole box fits in view.</summary>
        public void ZoomToBox(MRect box)
        {
            if (box == null)
                return;
            var v = Viewport;
            var resolution = v.Width > 0 && v.Height > 0 ? System.Math.Max(box.Width / v.Width, box.Height / v.Height) : v.Resolution;
            if (resolution <= 0)
                resolution = v.Resolution;
            Viewport = new Viewport(box.Centroid.X, box.Centroid.Y, resolution, v.Width, v.Height);
        }
    }
}
