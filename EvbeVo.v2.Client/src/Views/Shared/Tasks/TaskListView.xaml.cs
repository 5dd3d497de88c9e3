/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled ahead of time and built in
 * the constructor.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EvbeVo.v2.Client.Views.Shared.Tasks
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TaskListView : ContentPage
	{
		public TaskListView()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}

		#region SfListView Item Handlers

		void CheckBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		#endregion
	}
}
