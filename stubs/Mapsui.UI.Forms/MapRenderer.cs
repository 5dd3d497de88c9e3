// Stand-in for Mapsui's Skia renderer (not served by any registry here): draws the point features
// of the memory layers (a dot, and the text of their label style) on an SKCanvas for the given
// viewport. Tiles and widgets are not drawn on this host.
using System.Collections.Generic;
using System.Linq;
using Mapsui.Layers;
using Mapsui.Styles;
using Mapsui.Widgets;
using SkiaSharp;

namespace Mapsui.UI.Forms
{
    public class MapRenderer
    {
        public void Render(SKCanvas canvas, Viewport viewport, IEnumerable<ILayer> layers, IEnumerable<IWidget> widgets, SKColor? background = null)
        {
            canvas.Clear(background ?? SKColors.White);

            using (var dot = new SKPaint { Color = SKColors.Red, IsAntialias = true })
            using (var text = new SKPaint { Color = SKColors.Black, IsAntialias = true, TextSize = 14 })
            {
                foreach (var layer in layers.OfType<MemoryLayer>())
                {
                    foreach (var feature in (layer.Features ?? Enumerable.Empty<IFeature>()).OfType<PointFeature>())
                    {
                        if (feature.Point == null)
                            continue;
                        var p = viewport.WorldToScreen(feature.Point.X, feature.Point.Y);
                        var symbol = feature.Styles.OfType<SymbolStyle>().FirstOrDefault();
                        var radius = SymbolStyle.DefaultWidth * (symbol?.SymbolScale ?? 0.5) / 2;
                        canvas.DrawCircle((float)p.X, (float)p.Y, (float)radius, dot);
                        foreach (var label in feature.Styles.OfType<LabelStyle>())
                            canvas.DrawText(label.Text ?? string.Empty, (float)(p.X + radius), (float)p.Y, text);
                    }
                }
            }
        }
    }
}
