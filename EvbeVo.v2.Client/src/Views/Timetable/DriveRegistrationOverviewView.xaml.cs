/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using EvbeVo.v2.Client.Controls;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.Timetable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DriveRegistrationOverviewView
	{
		public DriveRegistrationOverviewView ()
		{
			// Creates the elements declared in XAML, so named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
