/*
 * Keeps the Rg.Plugins.Popup popup stack in step with Caliburn.Micro view-model injection,
 * binding, activation and teardown. Pushes pass through PushAsync or NavigateToViewModelAsync,
 * which prepare a bound page. Both then hand off to PushSpecificAsync, which deactivates the
 * current top popup, pushes the page and activates it. Removals pass through RemovePageAsync,
 * which takes the page off the base stack, deactivates it, closes its view model and, unless that
 * view model is a singleton, disposes and detaches it. PopupStack is the base service's own list,
 * so both share one stack.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.BusinessLogic.Navigation
{
    public class TALNOFENPopupNavigation : IAPKPopupNavigation, IPopupNavigation
    {
        private readonly IPopupNavigation _baseImpl;
        private readonly IModalNavigationService _navService;

        /// <summary>
        /// Uses the injected service when one was given, otherwise resolves one from the IoC
        /// container on every access.
        /// </summary>
        private IModalNavigationService NavService => _navService ?? IoC.Get<IModalNavigationService>();

        public event EventHandler<PopupNavigationEventArgs> Pushing;
        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>
        /// Holds the same list reference as the base service, so pushes and removals done by the
        /// base service show up here.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack { get; }

        public TALNOFENPopupNavigation(IModalNavigationService navigator)
        {
            _baseImpl = PopupNavigation.Instance;
            _navService = navigator;
            PopupStack = _baseImpl.PopupStack;
        }


        public async Task PopAllAsync(bool animate = true)
        {
            if (PopupStack.Count > 0)
            {
                // To avoid issues when looping through an observable collection, loop through backwards so this doesn't happen
                for (var i = PopupStack.Count - 1; i >= 0; i--)
                {
                    // Each removal shrinks the stack from the top, so index i stays valid; with
                    // three pages the loop removes indexes 2, 1, 0.
                    var page = PopupStack[i];
                    await RemovePageAsync(page, animate);
                }
            }
        }

        public async Task PopAsync(bool animate = true)
        {
            // On an empty stack this is null, and RemovePageAsync then returns without doing
            // anything.
            var page = PopupStack.LastOrDefault();
            await RemovePageAsync(page, animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return;
            }

            // A failed removal is only logged, and the deactivation, close and disposal steps
            // below still run.
            try
            {
                // The animate argument is not read here; animation comes from
                // ShowAnimationsOverride and falls back to true.
                await _baseImpl.RemovePageAsync(page, NavService.ShowAnimationsOverride ?? true);
            }
            catch (Exception e)
            {
                IoC.Get<IAPKLogger>().WriteError(e);
            }

            await NavService.DeactivateViewAsync(page);

            if (page.BindingContext is IClosable closableViewModel)
            {
                await closableViewModel.CloseAsync();
            }

            // Singleton view models stay bound, and their page is neither disposed nor cleared, so
            // the same pair can be shown again.
            if (page.BindingContext is IIsSingleton)
            {
                return;
            }

            if (page.BindingContext is IDisposable bindingContext)
            {
                bindingContext.Dispose();
            }

            if (page is IDisposable pageDisposable)
            {
                pageDisposable.Dispose();
            }

            // Clearing the binding and content after disposal detaches the page from its view
            // model and visual tree.
            page.BindingContext = null;
            page.Content = null;
        }

        public async Task PushAsync(PopupPage view, bool animate = true)
        {
            if (view == null)
            {
                return;
            }

            var viewModel = ModalNavigationPageAdapter.LocateForView(view, null);

            // Ensure the framework can traverse the composition tree to discover all services via Container.BuildUp/InheritServices
            // http://caliburnmicro.com/documentation/ioc
            // http://caliburnmicro.com/documentation/inheritservices
            if (viewModel != null)
            {
                IoC.BuildUp(viewModel);
                ViewModelBinder.Bind(viewModel, view, null);
            }

            // Off the main thread the push is queued, so the returned task completes before the
            // popup is shown and before any push error is logged.
            if (MainThread.IsMainThread)
            {
                await PushSpecificAsync(view, viewModel, null, false);
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PushSpecificAsync(view, viewModel, null, false);
                });
            }
        }

        public async Task NavigateToViewModelAsync<TViewModel>(TViewModel viewModel, object parameter = null)
        {
            // The passed instance only supplies the type here; PushSpecificAsync later injects the
            // parameter into it and binds it to the same page as well.
            var page = GetPageForViewModel(viewModel.GetType(), parameter);

            if (page == null)
            {
                return;
            }

            var animated = true;
            if (NavService.ShowAnimationsOverride.HasValue)
            {
                animated = NavService.ShowAnimationsOverride.Value;
            }

            if (MainThread.IsMainThread)
            {
                await PushSpecificAsync(page, viewModel, parameter, animated);
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PushSpecificAsync(page, viewModel, parameter, animated);
                });
            }
        }

        public PopupPage GetPageForViewModel(Type viewModelType, object parameter)
        {
            var view = ViewLocator.LocateForModelType(viewModelType, null, null);
            // Any located view that is not a PopupPage throws here; this is outside
            // PushSpecificAsync's catch, so it reaches NavigateToViewModelAsync's caller.
            if (!(view is PopupPage popupPage))
            {
                throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(PopupPage)}.");
            }

            // Look for and create an inheriting view model for the view (if any), and apply sensible defaults (if any).
            var viewModel = ModalNavigationPageAdapter.LocateForView(view, viewModelType);
            if (viewModel == null)
            {
                return popupPage;
            }

            // Parameters are injected before BuildUp and Bind, so the view model already holds
            // them when it is bound.
            ModalNavigationPageAdapter.TryInjectParameters(viewModel, parameter);
            IoC.BuildUp(viewModel);
            ViewModelBinder.Bind(viewModel, view, null);
            return popupPage;
        }

        private async Task PushSpecificAsync(BindableObject view, object viewModel, object parameter, bool animated)
        {
            try
            {
                if (PopupStack.Count > 0)
                {
                    // The previous top popup is only deactivated and stays on the stack beneath
                    // the new one.
                    await NavService.DeactivateViewAsync(PopupStack.LastOrDefault());
                }

                if (!(view is PopupPage page))
                {
                    throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");
                }

                // Look for and create an inheriting view model for the view (if any), and apply sensible defaults (if any).
                if (viewModel != null)
                {
                    ModalNavigationPageAdapter.TryInjectParameters(viewModel, parameter);
                    IoC.BuildUp(viewModel);
                    ViewModelBinder.Bind(viewModel, view, null);
                }

                // The override wins over the argument; PushAsync passes false, but an override of
                // true still animates.
                if (NavService.ShowAnimationsOverride.HasValue)
                {
                    animated = NavService.ShowAnimationsOverride.Value;
                }

                // A page already on the stack is first removed, always with animation, so that
                // after the push it sits on top.
                if (PopupStack.Contains(page))
                {
                    await _baseImpl.RemovePageAsync(page, true);
                }


                // remove this page from any previous parent/page it may have been previously attached to
                if (page.Parent != null) { page.Parent = null; };

                await _baseImpl.PushAsync(page, animated);

                // Activation only happens after the base push has completed.
                await NavService.ActivateViewAsync(view);
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex);
            }
        }

    }
}
