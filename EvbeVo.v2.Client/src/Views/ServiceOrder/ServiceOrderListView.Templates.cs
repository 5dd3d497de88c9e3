using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views.ServiceOrder
{
    /// <summary>
    /// The page is built in code (InitializeComponent); each list tab gets its item template from
    /// one of the loaders below, which InitializeComponent hands the page's element chain.
    /// </summary>
    public partial class ServiceOrderListView : ContentPage
    {
        public ServiceOrderListView()
        {
            InitializeComponent();
        }

        private sealed partial class ServiceOrderAddressTemplate
        {
            internal object[] parentValues;

            internal ServiceOrderListView root;
        }

        private sealed partial class AppointmentGroupHeaderTemplate
        {
            internal object[] parentValues;

            internal ServiceOrderListView root;
        }

        private sealed class ActiveServiceOrderTemplate
        {
            internal object[] parentValues;

            internal ServiceOrderListView root;

            internal object LoadDataTemplate() => new ServiceOrderListItemViewCell();
        }

        private sealed class AppointmentTemplate
        {
            internal object[] parentValues;

            internal ServiceOrderListView root;

            internal object LoadDataTemplate() => new ServiceOrderPlanListItemViewCell();
        }

        private sealed class SignedOffServiceOrderTemplate
        {
            internal object[] parentValues;

            internal ServiceOrderListView root;

            internal object LoadDataTemplate() => new ServiceOrderListItemViewCell();
        }
    }
}
