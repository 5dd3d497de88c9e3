/*
 * A Xamarin.Forms list cell whose layout is compiled from its XAML; the constructor only loads
 * that markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Client.Controls;
using Syncfusion.ListView.XForms;
using ViewCell = Xamarin.Forms.ViewCell;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceOrderPlanListItemViewCell
	   : ViewCell
	{
		public ServiceOrderPlanListItemViewCell ()
		{
			// Builds the XAML-declared controls; until this runs, the cell has no content.
			InitializeComponent ();
		}
	}
}
