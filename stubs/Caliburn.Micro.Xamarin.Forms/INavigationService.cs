// Stand-in for Caliburn.Micro.Xamarin.Forms.INavigationService and the navigation builder
// (NavigationExtensions.For, NavigateHelper): the app's ModalNavigationPageAdapter implements the
// service and takes the builder's parameters as a name/value dictionary.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Caliburn.Micro.Xamarin.Forms
{
    public interface INavigationService
    {
        Task GoBackAsync(bool withAnimation = true);
        Task GoBackToRootAsync(bool animated = true);
        Task NavigateToViewAsync(Type viewType, object parameter = null, bool animated = true);
        Task NavigateToViewAsync<T>(object parameter = null, bool animated = true);
        Task NavigateToViewModelAsync(Type viewModelType, object parameter = null, bool animated = true);
        Task NavigateToViewModelAsync<T>(object parameter = null, bool animated = true);
    }

    public static class NavigationExtensions
    {
        public static NavigateHelper<TViewModel> For<TViewModel>(this INavigationService navigationService)
            => new NavigateHelper<TViewModel>().AttachTo(navigationService);
    }

    /// <summary>
    /// Gathers the properties to set on the view model; Navigate hands them to the service, which
    /// sets them on the view model it navigates to.
    /// </summary>
    public class NavigateHelper<TViewModel>
    {
        readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        INavigationService mNavigationService;

        public NavigateHelper<TViewModel> WithParam<TValue>(Expression<Func<TViewModel, TValue>> property, TValue value)
        {
            mParameters[property.GetMemberInfo().Name] = value;
            return this;
        }

        public NavigateHelper<TViewModel> AttachTo(INavigationService navigationService)
        {
            mNavigationService = navigationService;
            return this;
        }

        public Task Navigate(bool animated = true)
        {
            if (mNavigationService == null)
                throw new InvalidOperationException("Cannot navigate without attaching an INavigationService. Call AttachTo first.");

            return mNavigationService.NavigateToViewModelAsync<TViewModel>(mParameters, animated);
        }
    }
}
