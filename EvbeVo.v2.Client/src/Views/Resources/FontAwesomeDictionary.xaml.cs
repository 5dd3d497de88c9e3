namespace EvbeVo.v2.Client.Views.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Font awesome dictionary.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontAwesomeDictionary : ResourceDictionary
    {
        /// <summary>
        /// Loads this dictionary's markup, which XamlCompilation compiles at build time.
        /// </summary>
        public FontAwesomeDictionary()
        {
            InitializeComponent();
        }
    }
}
