using System;
using System.IO;
using System.Linq;
using AndroidHost;
using AndroidHost.Screen;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Converter;
using EvbeVo.v2.Client.ViewModels.Home;
using EvbeVo.v2.Client.ViewModels.Misc;
using EvbeVo.v2.Client.ViewModels.Planning;
using EvbeVo.v2.Client.ViewModels.Project;
using EvbeVo.v2.Client.ViewModels.Timetable;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using SignaturePad.Forms;
using EvbeVo.v2.Client.Views;
using Xamarin.Forms;
using Xunit;

namespace EvbeVo.v2.Tests
{
    /// <summary>
    /// The app started once on the host, in a data folder of its own, for the view tests.
    /// </summary>
    public sealed class StartedApp : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "evbevo-" + Guid.NewGuid().ToString("N"));

        public StartedApp()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", mFolder);
            var application = new HostApplication();
            application.OnCreate();
            var screen = new TextScreen(new StringWriter());
            new HostActivity(application, screen).OnCreate();
            screen.Settle();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVBEVO_DATA", null);
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        }
    }

    [Collection("Forms and EVBEVO_DATA")]
    public class ViewsTests : IClassFixture<StartedApp>
    {
        // As the navigation service pushes a page: the view by the type mapping, its view model
        // from the container with its services built up, then bound.
        static object Bound(Type viewModelType)
        {
            var view = ViewLocator.LocateForModelType(viewModelType, null, null);
            var viewModel = ModalNavigationPageAdapter.LocateForView(view, viewModelType);
            IoC.BuildUp(viewModel);
            ViewModelBinder.Bind(viewModel, view, null);
            Assert.Same(viewModel, view.BindingContext);
            return viewModel;
        }

        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// The customer signs on the order's signature tab: the strokes become the order's stored
        /// signature.
        /// </summary>
        [Fact]
        public void CustomerSignatureOnTheOrderPageIsStoredOnTheOrder()
        {
            var viewModel = (ServiceOrderViewModel)Bound(typeof(ServiceOrderViewModel));
            viewModel.CurrentServiceOrder = new ServiceOrder();
            var pad = Descendants((Element)((IViewAware)viewModel).GetView()).OfType<SignaturePadView>().Single();

            var stroke = new[] { new Point(1, 2), new Point(3, 4), new Point(5, 6) };
            pad.DrawStroke(stroke);

            Assert.Equal(stroke, viewModel.SignaturePoints);
            Assert.Equal(SignatureConverter.ConvertBack(stroke), viewModel.CurrentServiceOrder.HandtekeningKlant);
        }

        /// <summary>
        /// Every view model with a view finds it by the app's type mapping and the view's compiled
        /// XAML or code-built layout loads; the pages the menu and the dashboard open (no
        /// navigation parameters) are bound to their view models.
        /// </summary>
        [Fact]
        public void EveryViewLoadsAndTheMenuPagesAreBoundToTheirViewModels()
        {
            var viewModelTypes = typeof(App).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.Name.EndsWith("ViewModel") && ViewLocator.LocateTypeForModelType(t, null, null) != null)
                .ToList();
            Assert.True(viewModelTypes.Count >= 50, $"{viewModelTypes.Count} view models with a view");
            foreach (var type in viewModelTypes)
                Assert.Equal(ViewLocator.ViewTypeNameFor(type), ViewLocator.LocateForModelType(type, null, null).GetType().FullName);

            // (Stock management is left out: two seconds after it is made it searches the
            // articles, whose table the first sync creates, on a pool thread.)
            foreach (var type in new[]
                     {
                         typeof(HomeViewModel), typeof(HomeInformationViewModel), typeof(SplashLoadingViewModel), typeof(ConfigurationViewModel),
                         typeof(SyncViewModel), typeof(ServiceOrderListViewModel), typeof(ServiceOrderMapViewModel), typeof(CalendarViewModel),
                         typeof(TimetableOverviewViewModel), typeof(DriveRegistrationOverviewViewModel),
                         typeof(SearchRelationViewModel), typeof(ScanObjectsViewModel), typeof(ProjectMainListViewModel), typeof(OperationsViewModel)
                     })
                Bound(type);
        }
    }
}
