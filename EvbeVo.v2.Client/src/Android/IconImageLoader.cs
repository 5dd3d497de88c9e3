using System;
using EvbeVo.v2.Client.Extensions.Icons;

namespace EvbeVo.v2.Client.Android
{
    /// <summary>
    /// Builds a new icon drawable by resource name for each call.
    /// </summary>
    public static class IconImageLoader
    {
        public static global::Android.Graphics.Drawables.Drawable Load(string resourceName)
        {
            try
            {
                // Each caller gets its own drawable, so state such as bounds and callback is not
                // shared between views; the typeface itself is cached in IconDrawable.
                return new IconDrawable(Application.Context, IconFunctions.GetFontIcon(resourceName), IconFunctions.GetFont(resourceName)).ActionBarSize();
            }
            catch (Exception)
            {
                // Any failure, including an unknown font key, gives no icon rather than an
                // exception.
                return null;
            }
        }

    }
}
