/*
 * Code-behind for a Xamarin.Forms page whose layout is defined entirely in its compiled XAML file.
 */
using EvbeVo.v2.Client.Controls;
using Syncfusion.XForms.TreeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Documentbeheer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentBeheerTreeView : ContentPage
    {
        #region Constructors

        public DocumentBeheerTreeView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
