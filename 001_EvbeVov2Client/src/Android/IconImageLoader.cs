using System;
using Microsoft.Extensions.Caching.Memory;
using EvbeVo.v2.Client.Extensions.Icons;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.Android
{
    /// <summary>
    /// Builds icon drawables by resource name, cached in IMemoryCache when one is registered.
    /// </summary>
    public static class IconImageLoader
    {
        public static global::Android.Graphics.Drawables.Drawable Load(string resourceName)
        {
            try
            {
                var memoryCache = IoC.Get<IMemoryCache>();
                if (memoryCache != null)
                {
                    // The same drawable instance is returned while cached, so state such as bounds
                    // and tint is shared by every view using it.
                    return memoryCache.GetOrCreate(resourceName,
                        entry =>
                        {
                            // An entry is evicted 10 s after its last access.
                            entry.SetSlidingExpiration(TimeSpan.FromSeconds(10));
                            var imageName = entry.Key as string;

                            return new IconDrawable(Application.Context, IconFunctions.GetFontIcon(resourceName), IconFunctions.GetFont(imageName)).ActionBarSize();
                        });
                }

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
