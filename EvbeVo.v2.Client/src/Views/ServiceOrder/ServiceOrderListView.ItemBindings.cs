/*
 * Builds a new array of nine path-only bindings for one service order row on each call; the nested
 * paths join a nameof prefix with a dotted string, so only the first segment is checked when
 * compiled.
 */
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceOrderListView : ContentPage
    {
        // Bindings of a service order row, whose binding context is a ServiceOrderListItemViewModel.
        private static BindingBase[] CreateServiceOrderItemBindings()
        {
            // No binding sets a source, mode or converter, so each resolves against the row's
            // binding context, and a path like ServiceOrder.Relatie.Bezoekplaats steps through
            // each property in turn.
            return new BindingBase[]
            {
                new Binding(nameof(ServiceOrderListItemViewModel.ServiceOrder) + ".Relatie.Bezoekplaats"),
                new Binding(nameof(ServiceOrderListItemViewModel.StatusColorColumn)),
                new Binding(nameof(ServiceOrderListItemViewModel.ServiceOrder) + ".Planmaand"),
                new Binding(nameof(ServiceOrderListItemViewModel.TypeColorColumn)),
                new Binding(nameof(ServiceOrderListItemViewModel.ServiceOrder) + ".Relatie.AfspraakMaken"),
                new Binding(nameof(ServiceOrderListItemViewModel.ShowSecondMechanicInfoButton)),
                new Binding(nameof(ServiceOrderListItemViewModel.ServiceOrderType)),
                new Binding(nameof(ServiceOrderListItemViewModel.AantalEenheden)),
                new Binding(nameof(ServiceOrderListItemViewModel.ExpectedTime))
            };
        }
    }
}
