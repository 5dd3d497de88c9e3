// Stand-in for the Android system resources provider: the device styles (Device.Styles keys)
// that Application merges into its resources.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Headless
{
    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title);
            dictionary[Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle);
            dictionary[Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body);
            dictionary[Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption);
            dictionary[Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small);
            return dictionary;
        }

        static Style TextStyle(NamedSize size)
        {
            // Each style sets only the font size, where Android's provider also takes the text
            // colour from the theme.
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
