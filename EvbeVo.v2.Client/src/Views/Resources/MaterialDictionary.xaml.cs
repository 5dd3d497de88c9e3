namespace EvbeVo.v2.Client.Views.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Material dictionary.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialDictionary : ResourceDictionary
    {
        /// <summary>
        /// Loads this dictionary's markup, which is compiled at build time.
        /// </summary>
        public MaterialDictionary()
        {
            InitializeComponent();
        }
    }
}
