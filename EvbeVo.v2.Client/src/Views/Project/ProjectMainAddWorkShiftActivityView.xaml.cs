/*
 * Code-behind for a XAML-compiled Xamarin.Forms content view whose constructor only loads its
 * markup and adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.ViewModels.Project;

using Syncfusion.XForms.Pickers;

namespace EvbeVo.v2.Client.Views.Project
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProjectMainAddWorkShiftActivityView : ContentView
	{
		public ProjectMainAddWorkShiftActivityView()
		{
            // Builds the controls declared in the XAML; named elements stay unset until this runs.
            InitializeComponent();
		}
	}
}
