using System;
using EvbeVo.v2.Client.Extensions.Icons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// {controls:IconImageSource Icon=fas-save}: the icon code as a font image, e.g. for toolbar
    /// items. The code may also be given without the Icon= name.
    /// </summary>
    [ContentProperty(nameof(Icon))]
    public class IconImageSourceExtension : IMarkupExtension<FontImageSource>
    {
        public string Icon { get; set; }

        public FontImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return IconFunctions.GetFontImage(Icon);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// {controls:IconResource Icon=fas-plus}: the icon code as its glyph text, for labels set in
    /// the icon font.
    /// </summary>
    [ContentProperty(nameof(Icon))]
    public class IconResourceExtension : IMarkupExtension<string>
    {
        public string Icon { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return IconFunctions.GetFontIcon(Icon);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
