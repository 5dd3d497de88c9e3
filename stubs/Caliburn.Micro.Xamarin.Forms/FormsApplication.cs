// Stand-in for Caliburn.Micro.Xamarin.Forms.FormsApplication: the Application base of App.xaml
// that shows the root view model's view as the main page.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public class FormsApplication : Application
    {
        /// <summary>
        /// Sends Caliburn's UI-thread work to the Forms main thread.
        /// </summary>
        protected void Initialize()
        {
            PlatformProvider.Current = new FormsPlatformProvider();
        }

        protected Task DisplayRootViewForAsync<TViewModel>() => DisplayRootViewForAsync(typeof(TViewModel));

        protected async Task DisplayRootViewForAsync(Type viewModelType)
        {
            var view = ViewLocator.LocateForModelType(viewModelType, null, null);
            if (!(view is Page page))
                throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");

            var viewModel = IoC.GetInstance(viewModelType, null);
            ViewModelBinder.Bind(viewModel, page, null);

            if (viewModel is IActivate activate)
                await activate.ActivateAsync(CancellationToken.None);

            MainPage = page;
        }
    }
}
