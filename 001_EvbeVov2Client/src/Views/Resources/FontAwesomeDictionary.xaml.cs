namespace EvbeVo.v2.Client.Views.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Font awesome dictionary.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class FontAwesomeDictionary : ResourceDictionary
    {
        /// <summary>
        /// Empty constructor; XamlCompilation compiles this dictionary's markup at build time.
        /// </summary>
        public FontAwesomeDictionary()
        {
        }
    }
}
