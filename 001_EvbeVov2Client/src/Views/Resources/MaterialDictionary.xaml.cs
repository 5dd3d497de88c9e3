namespace EvbeVo.v2.Client.Views.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Material dictionary.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MaterialDictionary : ResourceDictionary
    {
        /// <summary>
        /// Empty constructor; markup for this dictionary is compiled at build time.
        /// </summary>
        public MaterialDictionary()
        {
        }
    }
}
