/*
 * Defines the project main page, tied by attribute to its XAML file, whose layout loads on
 * construction.
 */
namespace EvbeVo.v2.Client.Views.Project
{
    [global::Xamarin.Forms.Xaml.XamlFilePath("Project\\ProjectMainView.xaml")]
    public partial class ProjectMainView : global::Xamarin.Forms.ContentPage
    {
        private global::Syncfusion.XForms.Buttons.SfButton sfBtnAddWorkShiftActivity;

        public ProjectMainView()
        {
            // Loads the page's XAML layout; named elements are usable only after this call.
            this.InitializeComponent();
        }
    }
}
