/*
 * Builds Mapsui point features that draw an SVG pin with a text label, and wraps a feature list in
 * a memory layer for the map. Each feature helper returns a one-element list. The SVG style loads
 * an embedded resource stream from this assembly and registers it with the bitmap registry to get
 * the id the symbol draws. CreateSvgLayer also stores its layer in PointLayer, so that field holds
 * the layer created last.
 */
using System.Collections.Generic;
using System.Reflection;

using Mapsui;
using Mapsui.Layers;
using Mapsui.Styles;
using Mapsui.UI.Forms;

namespace EvbeVo.v2.Client.Controls
{
  public class MapViewFeatureProvider
  {
    /// <summary>
    /// Null until CreateSvgLayer runs; each call replaces it.
    /// </summary>
    public MemoryLayer PointLayer;

    public ILayer CreateSvgLayer(MRect envelope, IEnumerable<IFeature> geoPoints)
    {
      // Style is null so the layer adds no default style, and only the styles attached to each
      // feature apply.
      var memoryLayer = new MemoryLayer
      {
        Name = "Svg Layer",
        Features = geoPoints,
        Style = null
      };

      PointLayer = memoryLayer;

      return PointLayer;
    }

    public static IEnumerable<IFeature> CreateSvgFeature(MPoint point, System.Guid id, string label)
    {
      var feature = new PointFeature(point);
      // The Guid is stored as a string field next to the label.
      feature["Label"] = label;
      feature["Id"] = id.ToString();
      // Scale 0.5 halves the image, and the style's relative offset moves it by half the symbol's
      // height.
      feature.Styles.Add(CreateSvgStyle("EvbeVo.v2.Client.Controls.Resources.Pin.svg", 0.5));

      feature.Styles.Add(new LabelStyle { Text = label });

      var ret = new List<PointFeature>();
      ret.Add(feature);
      return ret;
    }

    public static IEnumerable<IFeature> CreateCurrentSvgFeature(MPoint point)
    {
      var feature = new PointFeature(point);
      feature.Styles.Add(CreateSvgStyle("EvbeVo.v2.Client.Controls.Resources.RedPin.svg", 0.5));

      // Label text comes from localized resources rather than from an argument.
      feature.Styles.Add(new LabelStyle { Text = Localization.AppResources.Current });

      var ret = new List<PointFeature>();
      ret.Add(feature);
      return ret;
    }

    public static SymbolStyle CreateSvgStyle(string embeddedResourcePath, double scale)
    {
      var bitmapId = GetBitmapIdForEmbeddedResource(embeddedResourcePath);
      return new SymbolStyle
      {
        BitmapId = bitmapId,
        SymbolType = SymbolType.Image,
        SymbolScale = scale,
        SymbolOffset = new Offset(0, 0.5, true)
      };
    }

    private static int GetBitmapIdForEmbeddedResource(string imagePath)
    {
      var assembly = typeof(MapViewFeatureProvider).Assembly;
      var image = assembly.GetManifestResourceStream(imagePath);
      // Registers the stream on every call, so each new feature gets its own bitmap id rather than
      // a shared one.
      return BitmapRegistry.Instance.Register(image);
    }
  }
}
