/*
 * Groups the rows of a Syncfusion SfListView by their SortOrder as soon as the behavior attaches.
 * The key selector casts each row to ServiceOrderListItemViewModel, so the list's items must be of
 * that type. Detaching only clears the stored list reference.
 */
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    /// <summary>
    /// Preserve keeps every member from being removed by the Xamarin linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SfListViewAppointmentGroupingBehavior : Behavior<SfListView>
    {
        private SfListView listView;

        protected override void OnAttachedTo(SfListView bindable)
        {
            listView = bindable;
            listView.DataSource.GroupDescriptors.Add(new GroupDescriptor
            {
                PropertyName = "SortOrder",
                KeySelector = item => (item as ServiceOrderListItemViewModel).SortOrder
            });
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(SfListView bindable)
        {
            listView = null;
            base.OnDetachingFrom(bindable);
        }
    }
}
