using System;
using System.IO;
using EvbeVo.v2.Client.Localization;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The service-order jobs from the start, on the host against the server stand-in (in-process,
    /// free 127.0.0.1 port): after the first sync the dashboard's work tile opens the order list with
    /// Jan's orders; a colleague's order on which Jan is second mechanic refuses him its
    /// signature tab (opening an order first offers the drive registration, cancelled), and his own order with an open task refuses the sign-off, each with the code's
    /// own message; a signed-off order moves to the signed-off tab; the list sorts on the chosen key and
    /// narrows to the search. The count shows the order's temporary replacement and the agreed
    /// price; closing a screen a day after the last sync leads to a sync; a map pin's sheet emails the
    /// report to the server's connector queue. An order of a delivery-order type makes its delivery
    /// order, which links back to it, takes the order's end product at the sign-off and reaches the server.
    /// </summary>
    [Collection("Forms and EVBEVO_DATA")]
    public class ServiceOrderJobTests : HostJob
    {
        [Fact]
        public void DashboardOpensTheOrderListAndTheSignOffRulesHold()
        {
            var server = FirstSync();
            Run("back", "tap Work");
            Until(() => Last("ServiceOrderListView").Contains("SO-24001"));
            var lijst = Last("ServiceOrderListView");
            Assert.Contains("SO-24002", lijst);
            Assert.Contains("SO-24003", lijst);

            // The count of SO-24002: its temporary replacement, and its used material at the price
            // the server's price agreement gives Garage Van Dijk.
            Run("tap SO-24002", "Count", "tap Temporary");
            Until(() => mOutput.ToString().Contains("BB-003 | Brandblusmiddelen | Poederblusser"));
            Run("tap Used materials", "tap Price agreement");
            Until(() => mOutput.ToString().Contains("| Vulling poeder 6 kg | 43 | 2.0 | 0.0 | A-1002 | 21.5"));

            // Closed more than 24 hours after the last sync, the screen leads to a sync (FORCESYNC).
            Xamarin.Essentials.Preferences.Set("LastSyncDateTime", DateTime.Now.AddHours(-25));
            Synced("back");
            Assert.IsType<EvbeVo.v2.Client.Views.Misc.SyncView>(mScreen.Top());
            Run("back");

            Run("tap SO-24003", "Detail", "tap Start service", "n", "back", "tap SO-24003", "Detail", "tap Cancel", "tap Signature");
            Assert.Contains(AppResources.OnlyMainServiceManIsAllowedToSign, mOutput.ToString());
            // The Signature panel is disabled for Jan: its name field and switch take no input.
            Assert.Contains("([8] is disabled)", Screen("", "type 7 Jan Jansen", "tap switch off"));
            Assert.Contains("[7] [] (disabled)", Last());

            // Jan's own order with a task still open: configForceTasksOnServiceOrderToBeCompleted refuses the sign-off.
            Run("back", "tap SO-24001", "Detail", "tap Cancel", "tap Signature", "tap switch off");
            Assert.Contains(AppResources.TasksRequiredToCompleteMessage, mOutput.ToString());
            // The refused switch shows the order not signed off.
            var order = Screen("");
            Assert.Contains("switch off", order);
            Assert.DoesNotContain("switch on", order);

            // Signed off (no signature drawn: the code asks, OK), the order moves to the signed-off tab.
            Run("back", "tap SO-24002", "Detail", "tap Cancel", "tap Signature", "type 7 K. van Dijk", "tap switch off", "y", "back", "tap Signed off");
            lijst = Last("ServiceOrderListView");
            Assert.Contains("SO-24002", lijst);
            Assert.DoesNotContain("SO-24001", lijst);

            // Sorted by number descending, then searched on the place.
            Run("tap Detail", "tap Sort menu", "3");
            lijst = Last("ServiceOrderListView");
            Assert.True(lijst.IndexOf("SO-24003") < lijst.IndexOf("SO-24001"), lijst);
            Run("type 4 amersf");
            lijst = Last("ServiceOrderListView");
            Assert.Contains("SO-24003", lijst);
            Assert.DoesNotContain("SO-24001", lijst);
            // A planned period (next month: none of the orders, planned this month) stays through the next search.
            Run("tap Filter menu", "Planned period", "Volgende maand", "type 4 SO-2400");
            Assert.DoesNotContain("SO-24003", Last("ServiceOrderListView"));
            Run("tap Filter menu", "Clear filters");

            // A pin's action sheet on the map emails SO-24001's report: a full sync, then the
            // ServiceOrderToPdf command in the server's connector queue. The map had a pin's sheet closed on it, then
            // the relation search's map showed the relations around the device only; opened again, it shows the last order's sheet first.
            Environment.SetEnvironmentVariable("EVBEVO_LOCATION", "52.16,5.80");
            Run("back", "menu", "tap Service order map", "tap (pin) (0) Garage Van", "Close", "back", "menu", "tap Create service order online");
            Assert.DoesNotContain("(3) Bakkerij D", Screen("tap (fas-map)"));
            Run("back", "back", "menu", "tap Service order map", "Close", "tap (pin) (3) Bakkerij D", "4", "tap info@korenschoof.example", "tap 6", "tap Send");
            var store = Path.Combine(server, "server.db");
            Until(() => (long)Scalar(store, "SELECT COUNT(*) FROM APKconnectorQueue WHERE Command LIKE '%ServiceOrderToPdf%2a6aff8a-384e-552f-9127-aa816746b31a%info@korenschoof.example%'") == 1);

            // SO-24004's type is a delivery-order type (configOrderTypesBestelbon): its menu creates the
            // delivery order, which opens as a sub-order offering its main order; back returns to the
            // main order, and the sub-order reaches the server at the next sync. From here configForceSignoffOrder is on (pulled at a sync).
            Scalar(store, "UPDATE PdaInstellingen SET Value = 'true', updatedAt = strftime('%Y-%m-%dT%H:%M:%fZ', 'now') WHERE Setting = 'configForceSignoffOrder'");
            Synced("menu", "tap Menu sync", "tap Sync");
            Run("menu", "tap Service orders", "type 4 SO-24004", "tap SO-24004", "Detail", "tap Cancel", "tap Menu", AppResources.LabelCreateDeliveryOrder);
            Until(() => mOutput.ToString().Contains("SO-24004.01") && mScreen.Top().BindingContext is EvbeVo.v2.Client.ViewModels.ServiceOrder.ServiceOrderViewModel { IsSubServiceOrder: true });
            mOutput.GetStringBuilder().Clear();
            Run("tap Menu");
            Assert.Contains(AppResources.LabelOpenMainOrder, mOutput.ToString());
            Run("Close", "back");
            Until(() => mOutput.ToString().Contains("Storing") && mScreen.Top().BindingContext is EvbeVo.v2.Client.ViewModels.ServiceOrder.ServiceOrderViewModel { IsSubServiceOrder: false, OrderNumber: "SO-24004" });
            // Forced, the main order's sign-off opens its delivery order and is refused until that is signed
            // off; then the main order moves its new extinguisher (an end product) to the delivery order.
            Run("tap Signature", "type 7 P. de Groot", "tap switch off");
            Until(() => mScreen.Top().BindingContext is EvbeVo.v2.Client.ViewModels.ServiceOrder.ServiceOrderViewModel { IsSubServiceOrder: true });
            Assert.Equal(0L, Local("SELECT ControleVoltooid FROM ServiceOrder WHERE Nummer = 'SO-24004'"));
            Run("tap Signature", "type 7 P. de Groot", "tap switch off", "y", "back");
            Until(() => mScreen.Top().BindingContext is EvbeVo.v2.Client.ViewModels.ServiceOrder.ServiceOrderViewModel { IsSubServiceOrder: false, OrderNumber: "SO-24004" });
            Run("tap Signature", "type 7 P. de Groot", "tap switch off", "y");
            Assert.Equal(1L, Local("SELECT ControleVoltooid FROM ServiceOrder WHERE Nummer = 'SO-24004'"));
            // Signed off, the main order's back returns to the order list (the switches between the
            // orders replaced the order's page, they left no copy of it below).
            Run("back");
            Assert.IsType<EvbeVo.v2.Client.Views.ServiceOrder.ServiceOrderListView>(mScreen.Top());
            Synced("menu", "tap Menu sync", "tap Sync");
            Assert.Equal(1L, Scalar(store, "SELECT COUNT(*) FROM ServiceOrder s JOIN KeuringsResultaatVervangenOnderdeel p ON p.ServiceOrderId = s.ServiceOrderId WHERE s.Nummer = 'SO-24004.01' AND s.MoederServiceOrderId = 'a1d0c0de-0600-4000-8000-000000000601' AND p.Artikelnummer = 'A-1001'"));
        }
    }
}
