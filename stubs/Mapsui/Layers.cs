// Stand-in for Mapsui (map component; not served by any registry here): the map's layers. A memory
// layer holds features; a tile layer holds the tile source it would draw (no tiles are fetched).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BruTile;
using Mapsui.Projections;
using Mapsui.Styles;

namespace Mapsui.Layers
{
    public interface ILayer
    {
        string Name { get; set; }

        MRect Extent { get; }
    }

    public class MemoryLayer : ILayer
    {
        public MemoryLayer()
        {
        }

        public MemoryLayer(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public IEnumerable<IFeature> Features { get; set; } = new List<IFeature>();

        public IStyle Style { get; set; }

        /// <summary>The box around all features; null without features.</summary>
        public MRect Extent
        {
            get
            {
                MRect extent = null;
                foreach (var feature in Features ?? Enumerable.Empty<IFeature>())
                    extent = feature.Extent?.Join(extent) ?? extent;
                return extent;
            }
        }
    }

    public class LayerCollection : IEnumerable<ILayer>
    {
        readonly List<ILayer> mLayers = new List<ILayer>();

        public int Count => mLayers.Count;

        public void Add(params ILayer[] layers) => mLayers.AddRange(layers);

        public bool Remove(ILayer layer) => mLayers.Remove(layer);

        public IEnumerator<ILayer> GetEnumerator() => mLayers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Mapsui.Tiling.Layers
{
    using Mapsui.Layers;

    public class TileLayer : ILayer
    {
        public TileLayer(ITileSource tileSource)
        {
            TileSource = tileSource;
            Name = tileSource?.Name;
        }

        public ITileSource TileSource { get; }

        public string Name { get; set; }

        /// <summary>Tile sources cover the whole spherical-mercator world.</summary>
        public MRect Extent => new MRect(-SphericalMercator.Radius * System.Math.PI, -SphericalMercator.Radius * System.Math.PI,
            SphericalMercator.Radius * System.Math.PI, SphericalMercator.Radius * System.Math.PI);
    }
}
