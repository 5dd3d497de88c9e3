/*
 * Wraps a Xamarin.Forms NavigationPage so that navigation can be driven by view model types, using
 * Caliburn.Micro's ViewLocator and IoC to find pages and view models. On a push, the page is bound
 * to its view model and parameters are injected. The current page is deactivated and its
 * service-order key is carried over. The stack is then trimmed or pushed, and the new page is
 * activated. A pop goes through BackCommand or PopAsync, asks the CanClose guard, then runs
 * PopPage. PopPage removes the page, then closes and disposes its view model. It hands the
 * service-order key to the page now on top and activates that page. The CanPop flag gates the back
 * command and dims the shared back button. The title bar layout is shared and is moved onto each
 * activated page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Extensions.Helper;
using EvbeVo.v2.Client.Extensions.Icons;
using EvbeVo.v2.Client.ViewModels.ServiceOrder;
using EvbeVo.v2.Shared.Common;
using Caliburn.Micro;
using Caliburn.Micro.Xamarin.Forms;
using NLog;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

using View = Xamarin.Forms.View;
using ViewLocator = Caliburn.Micro.Xamarin.Forms.ViewLocator;
using MainThread = Xamarin.Essentials.MainThread;

namespace EvbeVo.v2.Client.BusinessLogic.Navigation
{
    public sealed class ModalNavigationPageAdapter
    : IModalNavigationService, INavigationService, IDisposable, IReactiveObject, Splat.IEnableLogger
    {
        /// <summary>
        /// Holds the alert handles created in GetPageForViewModel(Type, object, object); Dispose
        /// releases them together.
        /// </summary>
        readonly CompositeDisposable disposable;
        bool disposed;
        #region ReactiveUI variables
        private bool? _showAnimationsOverride;
        /// <summary>
        /// If not <see langword="null"/>, this allows you to ignore the "animated"
        /// boolean passed to the navigation methods and simply set the value to be whatever you
        /// want it to be. Handy for situations where animations would be too much
        /// (i.e. loading certain pages like Login).
        /// </summary>
        public bool? ShowAnimationsOverride
        {
            get { return _showAnimationsOverride; }
            set
            {
                if (_showAnimationsOverride == value) return;
                _showAnimationsOverride = value;
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(ShowAnimationsOverride)));
            }
        }
        /// <summary>
        /// When true, each push posts a working-set memory entry to IAPKLogger and to the console
        /// before the stack changes.
        /// </summary>
        private bool _logProcessing;
        public bool LogProcessing
        {
            get { return _logProcessing; }
            set
            {
                if (_logProcessing == value) return;
                _logProcessing = value;
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(LogProcessing)));
            }
        }
        /// <summary>
        /// Never null after construction, because the constructor substitutes a fresh
        /// NavigationPage for a null argument.
        /// </summary>
        private NavigationPage NavigationPage { get; }

        /// <summary>
        /// A single layout instance shared by every non-root page; ActivateViewAsync detaches it
        /// and installs it as the title view of the page being activated.
        /// </summary>
        private AbsoluteLayout _menuTitleBarStackLayout;
        public AbsoluteLayout MenuTitleBarStackLayout
        {
            get { return _menuTitleBarStackLayout; }
            set
            {
                if (Equals(_menuTitleBarStackLayout, value)) return;
                _menuTitleBarStackLayout = value;
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(MenuTitleBarStackLayout)));
            }
        }

        private SimpleLinkLabel _backButton;
        public SimpleLinkLabel BackButton
        {
            get { return _backButton; }
            set
            {
                if (Equals(_backButton, value)) return;
                _backButton = value;
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(BackButton)));
            }
        }

        public Page CurrentPage
            => NavigationPage?.CurrentPage;

        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get { return _backCommand; }
            set
            {
                if (Equals(_backCommand, value)) return;
                _backCommand = value;
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(BackCommand)));
            }
        }

        /// <summary>
        /// Starts true so the back command is enabled at once; PopAsync sets it false for the
        /// duration of a pop.
        /// </summary>
        private bool _canPop = true;
        public bool CanPop
        {
            get { return _canPop; }
            set
            {
                if (_canPop == value) return;
                // RaiseAndSetIfChanged stores the value and notifies through this object's
                // IReactiveObject members, which is what WhenAnyValue(c => c.CanPop) observes.
                this.RaiseAndSetIfChanged(ref _canPop, value);
                RaisePropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(CanPop)));
            }
        }
        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        public ModalNavigationPageAdapter()
            : this(new NavigationPage())
        {
        }
        /// <summary>
        /// A null argument does not throw; the adapter then manages a new, empty NavigationPage
        /// instead.
        /// </summary>
        public ModalNavigationPageAdapter(NavigationPage navigationPage)
        {
            if (navigationPage == null)
            {
                navigationPage = new NavigationPage();
            }

            // The back command runs the non-forced PopAsync(), and its can-execute state follows
            // CanPop through WhenAnyValue.
            BackCommand = ReactiveCommand.CreateFromTask(PopAsync, this.WhenAnyValue(c => c.CanPop));
            NavigationPage = navigationPage;

            // Fixed 48-unit height, matching the back button, so the custom title bar keeps the
            // same size on every page.
            MenuTitleBarStackLayout = new AbsoluteLayout { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, Margin = 0, Padding = 0, HeightRequest = 48 };
            BackButton = new SimpleLinkLabel()
            {
                Underline = false,
                Text = IconFunctions.GetFontIcon("fas-back"),
                Command = new Xamarin.Forms.Command(obj => BackCommand.Execute(obj), c => BackCommand.CanExecute(c)),
                FontFamily = IconFunctions.GetFont("fas-back"),
                TextColor = Color.White,
                FontSize = 24,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                StyleId = "BACKBUTTON",
                AutomationId = "BACKBUTTON",
                HeightRequest = 48,
                WidthRequest = 48,
                Margin = 0
            };

            BackButton.DescLabel.VerticalTextAlignment = TextAlignment.Center;


            // WhenAnyValue emits the current value on subscription, so the icon is white from the
            // start. It then switches to half-transparent white whenever CanPop is false.
            this.WhenAnyValue(c => c.CanPop).Subscribe(c =>
            {
                BackButton.TextColor = c ? Color.White : Color.White.MultiplyAlpha(0.5) ;
            });

            // The button is added once here. Later pages reuse this same layout instead of
            // creating their own back buttons.
            MenuTitleBarStackLayout.Children.Add(BackButton);
            disposable = new CompositeDisposable();
            
        }

        /// <summary>
        /// Idempotent: the disposed flag makes second and later calls return without touching the
        /// composite again.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            disposable.Dispose();
        }

        /// <summary>
        /// Returns a View rather than a Page, for embedding inside other content. If no view model
        /// can be found, the view comes back unbound. Otherwise the view model receives parameters,
        /// gets property injection through IoC.BuildUp, and is bound.
        /// </summary>
        public View GetViewForViewModel<T>(object parameter = null)
        {
            var element = ViewLocator.LocateForModelType(typeof(T), null, null);
            var view = element as View;

            if (view == null)
                throw new NotSupportedException($"{element.GetType()} does not inherit from {typeof(View)}.");

            var viewModel = LocateForView(view, typeof(T));

            if (viewModel == null)
            {
                return view;
            }

            TryInjectParameters(viewModel, parameter);
            IoC.BuildUp(viewModel);

            ViewModelBinder.Bind(viewModel, view, null);

            return view;
        }
        /// <summary>
        /// The whole lookup and push runs on the UI thread. Any exception is logged rather than
        /// rethrown, so the returned task completes normally even when navigation failed.
        /// </summary>
        public async Task NavigateToViewModelAsync(Type viewModel, object parameter, bool animated = true)
        {
            try
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                {
                    Element view = ViewLocator.LocateForModelType(viewModel, null, null);

                    await PushAsync(view, viewModel, parameter, animated);
                });
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>()?.WriteError(ex, nameof(NavigateToViewModelAsync));
            }            
        }

        /// <summary>
        /// Pops back to a specific view model instance. It matches the last page whose type full
        /// name equals the located view's type and whose BindingContext is that instance, then pops
        /// every page above it. For example, with stack [Root, A, B, C] and the match at index 1, B
        /// and C are collected and each is passed to PopPage. If nothing matches, the stack is left
        /// unchanged.
        /// </summary>
        public async Task GoBackToViewModel(Type vm, object ViewModel)
        {
            // This view is created only so its type name can be compared with the pages on the
            // stack; it is never pushed.
            Element view = ViewLocator.LocateForModelType(vm, null, null);
            var _viewModelPageIndex = NavigationPage.Navigation.NavigationStack.ToList().FindLastIndex(x => x.GetType().FullName == view.GetType().FullName && x.BindingContext == ViewModel);
            if (_viewModelPageIndex >= 0)
            {
                //remove all other stack until back to the viewModel
                List<Page> removeList = new List<Page>();
                for (int i = _viewModelPageIndex + 1; i <= NavigationPage.Navigation.NavigationStack.Count - 1; i++)
                {
                    removeList.Add(NavigationPage.Navigation.NavigationStack[i]);
                }
                await removeList.ForEachExAsync<Page, Page>(p => PopPage(p));
            }
        }

        /// <summary>
        /// Yields one entry per stacked page, from bottom to top, with null for pages whose
        /// BindingContext is not an IAPK4UScreen.
        /// </summary>
        public IEnumerable<IAPK4UScreen> ListStack()
        {
            return NavigationPage.Navigation.NavigationStack.Select(x => x.BindingContext as IAPK4UScreen);
        }

        /// <summary>
        /// Removes the topmost page bound to the given screen directly. Unlike PopPage, this runs
        /// no deactivation, close or dispose step, and no activation of another page.
        /// </summary>
        public void RemoveFromStack(IAPK4UScreen pScreen)
        {
            var page = NavigationPage.Navigation.NavigationStack.LastOrDefault(o => (o.BindingContext as IAPK4UScreen) == pScreen);
            if (page != null)
                NavigationPage.Navigation.RemovePage(page);
        }
            
        /// <summary>
        /// Binds the view model before switching threads. Off the UI thread the push is posted with
        /// BeginInvokeOnMainThread and not awaited, so the returned task can finish before the page
        /// appears.
        /// </summary>
        async Task PushAsync(BindableObject view, Type ViewModel, object parameter, bool animated)
        {
            if (!(view is Page))
                throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");

            // An existing BindingContext on the page takes precedence over the ViewModel type
            // passed in (see LocateForView).
            var viewModel = LocateForView(view, ViewModel);
            if (viewModel != null)
            {
                TryInjectParameters(viewModel, parameter);
                IoC.BuildUp(viewModel);

                ViewModelBinder.Bind(viewModel, view, null);
            }

            if (MainThread.IsMainThread)
            {
                await PushSpecificAsync(view, viewModel, parameter, animated);
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PushSpecificAsync(view, viewModel,parameter, animated);
                });
            }
        }

        /// <summary>
        /// Performs the actual stack change. The current page's service-order state is read first,
        /// and that page is then deactivated. The new view model is bound and takes over the
        /// service-order key. The page is pushed, or an existing page of the same type is reused,
        /// and the result is activated. All exceptions are logged and swallowed.
        /// </summary>
        async Task PushSpecificAsync(BindableObject view, object viewModel, object parameter, bool animated)
        {
            try
            {
                if (LogProcessing)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        var process = Process.GetCurrentProcess();
                        // Passes the previously recorded value for the "Memory On Opening" key, if
                        // the logger has one, alongside the current working set.
                        IoC.Get<IAPKLogger>()
                            .WriteError(new TornevelProcessingException("Memory On Opening", viewModel?.GetType()?.Name , process.WorkingSet64, IoC.Get<IAPKLogger>().ExceptionCountDictionary.TryGetValue("Memory On Opening", out var _logDetail) ? (long?)_logDetail.Data : null));
                        Console.WriteLine("Memory On Opening " + viewModel?.GetType()?.Name + ": " + process?.WorkingSet64);
                    });
                }

                Guid? _serviceOrderSessionKey = null;
                bool _subOrder = false;

                // Captured before deactivation, while CurrentPage is still the page being left.
                if (NavigationPage?.CurrentPage?.BindingContext is IAPK4UScreen s)
                {
                    if (s.StateManager != null)
                    {
                        // A current sub service order switches the same-type handling below from
                        // "reuse the existing page" to "replace the top page with the new one".
                        _subOrder = (s.StateManager.CurrentSubServiceOrder.HasValue);
                        _serviceOrderSessionKey = s.StateManager.CurrentServiceOrder;
                    }
                }

                if (NavigationPage != null)
                {
                    // The outgoing page is deactivated before any stack change, so its lifecycle
                    // hooks run while it is still CurrentPage.
                    await DeactivateViewAsync(NavigationPage.CurrentPage);

                    if (!(view is Page p))
                        throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");

                    if (viewModel != null)
                    {
                        TryInjectParameters(viewModel, parameter);
                        IoC.BuildUp(viewModel);

                        ViewModelBinder.Bind(viewModel, view, null);

                        if (viewModel is IAPK4UScreen m)
                        {
                            if (m.StateManager != null)
                            {
                                // The new screen's own session wins; otherwise it inherits the key
                                // from the page being left. If neither has a value, the new
                                // StateManager's CurrentServiceOrder is left as it was.
                                if (m.CurrentServiceOrderSession.HasValue || _serviceOrderSessionKey.HasValue)
                                    m.StateManager.CurrentServiceOrder = m.CurrentServiceOrderSession ?? _serviceOrderSessionKey;
                            }
                        }
                    }

                    // If we are using ShowAnimationsOverride, we need to overwrite whatever
                    // "animated" is being passed in through the function params.
                    if (ShowAnimationsOverride != null)
                        animated = ShowAnimationsOverride.Value;


                    // The same page instance is already on the stack, and the current page has its
                    // type. In that case it is only reactivated; nothing is pushed or removed.
                    if (NavigationPage.Navigation.NavigationStack.Contains(p) && CurrentPage.GetType() == p.GetType())
                    {
                        await ActivateViewAsync(view);
                        return;
                    }

                    // Looks for the first stacked page of the same type, compared by full name. It
                    // acts if such a page exists and either a sub order is active or that page is
                    // not on top.
                    int _viewModelPageIndex = NavigationPage.Navigation.NavigationStack.ToList().FindIndex(x => x.GetType().FullName == view.GetType().FullName);
                    if (_viewModelPageIndex >= 0 && (_subOrder || _viewModelPageIndex < NavigationPage.Navigation.NavigationStack.Count - 1))
                    {
                        // Removes the pages between the match and the top, keeping the match and
                        // one page above it. Example: stack [Root, X, Y, Z, W] with X at index 1.
                        // Y is removed (3 < 5), then Z (3 < 4), and the loop stops at 3 < 3,
                        // leaving [Root, X, W].
                        while (_viewModelPageIndex + 2 < NavigationPage.Navigation.NavigationStack.Count)
                        {
                            var _pageTopop = NavigationPage.Navigation.NavigationStack[_viewModelPageIndex + 1];
                            NavigationPage.Navigation.RemovePage(_pageTopop);
                        }

                        // In a sub order the top page is swapped without animation for the new
                        // page, e.g. [Root, X, W] becomes [Root, X, p], or [Root, X] becomes
                        // [Root, p]. Otherwise the top page is popped, so the existing page of
                        // that type becomes current and p itself is not pushed.
                        if (_subOrder)
                        {
                            await NavigationPage.Navigation.PopAsync(false);
                            await NavigationPage.Navigation.PushAsync(p, animated);
                        }
                        else
                            await PopPage(NavigationPage?.Navigation?.NavigationStack?.LastOrDefault());
                    }
                    else
                        await NavigationPage.Navigation.PushAsync(p, animated);

                    if(p.Parent != null)
                        p.Parent = null;
                }
                await ActivateViewAsync(view);
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex, nameof(PushSpecificAsync));
            }
        }

        /// <summary>
        /// View model resolution order: IoC by type with a null key, then with an empty key, then
        /// Caliburn's naming convention from the view type, which may yield null.
        /// </summary>
        public static object LocateForViewType(Type viewType, Type viewModelType)
        {
            if (viewModelType != null)
            {
                var viewModel = IoC.GetInstance(viewModelType, null) ?? IoC.GetInstance(viewModelType, "");
                if (viewModel != null)
                    return viewModel;
            }

            viewModelType = ViewModelLocator.LocateTypeForViewType(viewType, true);
            return viewModelType == null
                ? null
                : IoC.GetInstance(viewModelType, null);
        }
        /// <summary>
        /// A page that already has a BindingContext keeps it, so the requested view model type is
        /// ignored for such pages.
        /// </summary>
        public static object LocateForView(BindableObject view, Type viewModelType)
        {
            if (view == null)
                return null;

            if (view.BindingContext != null)
                return view.BindingContext;

            return LocateForViewType(view.GetType(), viewModelType);
        }


        /// <summary>
        /// Non-forced variant used by BackCommand; it respects CanPop and the close guard.
        /// </summary>
        public Task<Page> PopAsync()
        {
            return PopAsync(false);
        }

        /// <summary>
        /// Runs on the UI thread. With force true, a pop proceeds even while CanPop is false.
        /// CanPop is cleared while the guard and pop run, so the back button is disabled. The
        /// finally block sets CanPop back to true on every exit path. Returns null when the pop is
        /// skipped, vetoed or throws.
        /// </summary>
        public async Task<Page> PopAsync(bool force)
        {
            return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (!force && !this.CanPop)
                    {
                        return null;
                    }

                    this.CanPop = false;

                    if (!await this.CanClose())
                    {
                        return null;
                    }

                    return await this.PopPage();
                }
                catch (Exception ex)
                {
                    IoC.Get<IAPKLogger>().WriteError(ex, nameof(PopAsync));
                    return null;
                }
                finally
                {
                    this.CanPop = true;
                }
            });
        }

        /// <summary>
        /// Asks the current view model's close guard, then pops the top page through PopPage.
        /// </summary>
        public async Task GoBackAsync(bool animated)
        {
            if (!await this.CanClose())
            {
                return;
            }

            await this.PopPage();
        }

        /// <summary>
        /// Gets the page for ViewModel.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the t view model.</typeparam>
        /// <param name="parameter">Optional parameter</param>
        /// <returns></returns>
        public Page GetPageForViewModel<TViewModel>(object parameter)
        {
            return GetPageForViewModel(typeof(TViewModel), parameter);
        }

        /// <summary>
        /// Pushes a new Page for the given view model onto the normal navigation stack using reflection to create it
        /// </summary>
        /// <typeparam name="TViewModel">The view model to find a page for</typeparam>
        /// <param name="parameter">Optional parameter</param>
        /// <param name="animated">Animate the navigation</param>
        public Task NavigateToViewModelAsync<TViewModel>(object parameter = null, bool animated = true)
        {
            return this.NavigateToViewModelAsync(typeof(TViewModel), parameter, animated);
        }

        /// <summary>
        /// Pushes a new Page for the given view model onto the normal navigation stack using reflection to create it
        /// </summary>
        /// <typeparam name="TViewModel">The view model to find a page for</typeparam>
        /// <param name="viewModel">Optional view model. Passed in if you require a new instantiation of a view model, or a non-route version e.g. FooViewModel instead of FooViewModel.{id} </param>
        /// <param name="parameter">Optional parameter</param>
        public Task NavigateToViewModelAsync<TViewModel>(TViewModel viewModel, object parameter = null)
        {
            // A null page here means the located view was a Label whose text has been shown as an
            // alert, so the call completes without navigating.
            var page = this.GetPageForViewModel(viewModel, parameter);
            if (page == null)
                return Task.CompletedTask;

            // Animation defaults to on; only ShowAnimationsOverride can change it for this
            // overload.
            var animated = true;
            if (this.ShowAnimationsOverride != null)
                animated = ShowAnimationsOverride.Value;

            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await PushSpecificAsync(page, viewModel, parameter, animated);
            });
        }

        /// <summary>
        /// Gets the page for the given view model using reflection to create it
        /// </summary>
        /// <param name="viewModelType">The view model to find a page for</param>
        /// <param name="parameter">Optional parameter</param>
        public Page GetPageForViewModel(Type viewModelType, object parameter)
        {
            // Throws NotSupportedException if the located view is not a Page. Otherwise the view
            // model comes from LocateForView, so an existing BindingContext or an IoC instance is
            // used.
            var view = ViewLocator.LocateForModelType(viewModelType, null, null);

            var page = view as Page;
            if (!(view is Page))
                throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");

            var viewModel = LocateForView(view, viewModelType);
            if (viewModel != null)
            {
                TryInjectParameters(viewModel, parameter);
                IoC.BuildUp(viewModel);

                ViewModelBinder.Bind(viewModel, view, null);
            }

            return page;
        }
        /// <summary>
        /// Gets the page for the given view model using reflection to create it
        /// </summary>
        /// <typeparam name="TViewModel">The view model to find a page for</typeparam>
        /// <param name="viewModel">The view model instance, only used if it and its navigated page specifically requires it to be passed in e.g. FooViewModel instead of FooViewModel.{id}</param>
        /// <param name="parameter">Optional parameter</param>
        public Page GetPageForViewModel<TViewModel>(TViewModel viewModel, object parameter = null)
        {
            return GetPageForViewModel(typeof(TViewModel), viewModel, parameter);
        }

        /// <summary>
        /// Gets the page for the given view model using reflection to create it
        /// </summary>
        /// <param name="viewModelType">The view model to find a page for</param>
        /// <param name="viewModel">The view model instance, only used if it and its navigated page specifically requires it to be passed in e.g. FooViewModel instead of FooViewModel.{id}</param>
        /// <param name="parameter">Optional parameter</param>
        /// <returns></returns>
        public Page GetPageForViewModel(Type viewModelType, object viewModel, object parameter)
        {
            // Uses the view model instance that was passed in and does no lookup. A null instance
            // leaves the page unbound unless it already had a BindingContext.
            var view = ViewLocator.LocateForModelType(viewModelType, null, null);

            var page = view as Page;

            if (page == null)
            {
                // A Label in place of a page is shown to the user as an alert, and the method
                // returns null. Any other non-Page view throws.
                if (view is Label l)
                {
                    disposable.Add(IoC.Get<IAPKUserDialogs>().Alert(l.Text));
                }
                else
                    throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");
                return null;
            }

            if (viewModel != null)
            {
                TryInjectParameters(viewModel, parameter);
                IoC.BuildUp(viewModel);

                ViewModelBinder.Bind(viewModel, view, null);
            }

            return page;
        }

        /// <summary>
        /// Can this pop go back to previous page?
        /// </summary>
        public async Task<bool> CanClose()
        {
            // Only a view model implementing IGuardClose can veto; any other current page, or
            // none, allows closing. The guard is awaited without a cancellation token.
            var closeable = this.NavigationPage.CurrentPage?.BindingContext as IGuardClose;
            if (closeable != null)
            {
                if (!await closeable.CanCloseAsync(CancellationToken.None))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// viewType is a bare type name resolved in the EvbeVo.v2.Client.Views namespace and
        /// assembly, e.g. "Foo" becomes EvbeVo.v2.Client.Views.Foo. Exceptions are written to the
        /// console and rethrown.
        /// </summary>
        public Page GetPageForViewAndViewModel(Type viewModelType, string viewType, object parameter = null)
        {
            try
            {
                // The view type name is resolved inside the EvbeVo.v2.Client.Views assembly and
                // namespace.
                var viewTypeSpecified = Type.GetType($"EvbeVo.v2.Client.Views.{viewType},EvbeVo.v2.Client.Views");

                var view = ViewLocator.GetOrCreateViewType(viewTypeSpecified);

                var page = view as Page;

                if (!(view is Page))
                    throw new NotSupportedException($"{view.GetType()} does not inherit from {typeof(Page)}.");

                // Unlike LocateForView, this ignores any existing BindingContext and has no
                // naming-convention fallback. It tries only IoC with a null key and then with an
                // empty key.
                var viewModel = viewModelType == null
                ? null
                : IoC.GetInstance(viewModelType, null) ?? IoC.GetInstance(viewModelType, "");
                if (viewModel != null)
                {
                    TryInjectParameters(viewModel, parameter);
                    IoC.BuildUp(viewModel);
                    ViewModelBinder.Bind(viewModel, view, null);
                }

                return page;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Animates unless ShowAnimationsOverride says otherwise.
        /// </summary>
        public async Task NavigateToViewAndViewModelAsync(Type viewModelType, string viewType, object parameter = null)
        {
            var page = GetPageForViewAndViewModel(viewModelType, viewType, parameter);
            await PushAsync(page, viewModelType, parameter, this.ShowAnimationsOverride ?? true);
        }

        /// <summary>
        /// Runs Caliburn deactivation with close set to true, then ReactiveUI deactivation; either
        /// is skipped if the view model lacks that interface. A null view does nothing.
        /// </summary>
        public async Task DeactivateViewAsync(BindableObject view)
        {
            if (view?.BindingContext is Caliburn.Micro.IDeactivate deactivate)
            {
                await deactivate.DeactivateAsync(true, default(CancellationToken));
            }
            if (view?.BindingContext is ReactiveUI.IActivatableViewModel deactivatable)
            {
                deactivatable.Activator?.Deactivate(true);
            }
        }

        /// <summary>
        /// Activation order matters to view models: PreActivate first, then the title bar setup,
        /// then Caliburn ActivateAsync, then PostActivate, and last ReactiveUI activation.
        /// </summary>
        public async Task ActivateViewAsync(BindableObject view)
        {
            if (view?.BindingContext is IPreActivate preActivatable)
            {
                await preActivatable.PreActivate(preActivatable.ShowLoader);
            }
            // The root page, with a stack count of 1, gets no custom title bar, so the back button
            // appears only where there is something to go back to.
            if (NavigationPage.Navigation.NavigationStack.Count > 1)
            {
                Page p = (view as Page);
                // An element can have only one parent, so the shared layout is taken off the
                // previous page's title view before being reassigned here.
                if (MenuTitleBarStackLayout.Parent != null)
                    MenuTitleBarStackLayout.Parent = null;

                // Hides the platform back button so the shared SimpleLinkLabel, which honours
                // CanPop, is the only back control.
                NavigationPage.SetHasBackButton(p, false);
                NavigationPage.SetTitleView(p, MenuTitleBarStackLayout);
            }

            if (view?.BindingContext is Caliburn.Micro.IActivate activate)
            {
                await activate.ActivateAsync(default(CancellationToken));
            }

            if (view?.BindingContext is IPostActivate postActivatable)
            {
                await postActivatable.PostActivate();
            }
            if (view?.BindingContext is ReactiveUI.IActivatableViewModel activatable)
            {
                activatable.Activator?.Activate();
            }
        }

        /// <summary>
        /// Two modes. A dictionary sets one property per key, matched case-insensitively, and skips
        /// keys with no matching property; e.g. {"orderId": 5} sets OrderId to the coerced 5. Any
        /// other parameter, including null, is coerced into a property named "Parameter" if one
        /// exists.
        /// </summary>
        public static void TryInjectParameters(object viewModel, object parameter)
        {
            var viewModelType = viewModel.GetType();
            if (parameter is IDictionary<string, object> dictionary)
            {
                foreach (var pair in dictionary)
                {
                    var property = ConventionManager.GetPropertyCaseInsensitive(viewModelType, pair.Key);
                    if (property == null)
                    {
                        continue;
                    }

                    property.SetValue(viewModel, MessageBinder.CoerceValue(property.PropertyType, pair.Value, null));
                }
            }
            else
            {
                var property = ConventionManager.GetPropertyCaseInsensitive(viewModelType, "Parameter");
                if (property == null)
                {
                    return;
                }

                property.SetValue(viewModel, MessageBinder.CoerceValue(property.PropertyType, parameter, null));
            }
        }

        /// <summary>
        /// Pops a given page, which need not be the top one, and cleans up after it. Returns null
        /// for a null page or when only the root is left, so the root is never popped here. The
        /// page is removed and deactivated. Its view model is closed and, unless it is a singleton,
        /// disposed. The service-order key then passes to the new current page, which is activated
        /// when activateCurrent is true.
        /// </summary>
        private async Task<Page> PopPage(Page page, bool activateCurrent = true)
        {
            Guid? _serviceOrderSessionKey = null;

            if (page == null)
            {
                return null;
            }

            // make sure there is a page to pop
            if (this.NavigationPage.Navigation.NavigationStack.Count <= 1)
            {
                return null;
            }

            Page currentPage;

            try
            {
                // A removal failure is logged and cleanup continues, with null as the returned
                // page.
                currentPage = await ((INavigationPageController)this.NavigationPage).RemoveAsyncInner(page, (this.ShowAnimationsOverride ?? true), true);
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex, nameof(PopPage));
                currentPage = null;
            }

            await this.DeactivateViewAsync(page);

            var _oldPageScreen = page.BindingContext as IAPK4UScreen;
            if (_oldPageScreen != null)
            {
                // Sends FORCESYNC only if the screen allows it, has synced more than 24 hours ago,
                // and the device has internet. For example, a LastSyncDate 30 hours ago gives 30 >
                // 24, so a sync is forced. A null LastSyncDate becomes now, giving about 0 hours,
                // so no sync is sent.
                if (_oldPageScreen.AllowSyncForce && (DateTimeOffset.UtcNow.Subtract(_oldPageScreen.LastSyncDate ?? DateTimeOffset.UtcNow).TotalHours > 24) && Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    MessagingCenter.Instance.Send(this, "FORCESYNC");
                }
                if (_oldPageScreen.StateManager != null)
                    _serviceOrderSessionKey = _oldPageScreen.StateManager.CurrentServiceOrder;
            }

            // close the view model if it is closable
            if (page.BindingContext is IClosable closable)
            {
                await closable.CloseAsync();
            }

            // View models marked IIsSingleton are left undisposed and still bound, so the instance
            // can be shown again.
            if (!(page.BindingContext is IIsSingleton))
            {
                // dispose view model if it is disposable
                if (page.BindingContext is IDisposable disposable)
                {
                    disposable.Dispose();
                }

                if (page is IDisposable pageDisposable)
                {
                    pageDisposable.Dispose();
                }

                // A ServiceOrderCountViewModel stays bound and its page keeps its content. Every
                // other non-singleton page is unbound and emptied.
                if (!(page.BindingContext is ServiceOrderCountViewModel))
                    page.BindingContext = null;

                // if content page, then try to clear the content to make sure any resources, etc are released
                if (page is ContentPage contentPage && !(page.BindingContext is ServiceOrderCountViewModel))
                {
                    contentPage.Content = null;
                }
            }


            // Mirrors the push path: the page now on top keeps its own session if it has one, else
            // inherits the popped page's key.
            if (this.NavigationPage.CurrentPage?.BindingContext is IAPK4UScreen _currentScreen)
            {
                if (_currentScreen.StateManager != null)
                {
                    if (_currentScreen.CurrentServiceOrderSession.HasValue || _serviceOrderSessionKey.HasValue)
                        _currentScreen.StateManager.CurrentServiceOrder = _currentScreen.CurrentServiceOrderSession ?? _serviceOrderSessionKey;
                }
            }


            if (activateCurrent)
            {
                await this.ActivateViewAsync(this.NavigationPage.CurrentPage);
            }

            return currentPage;
        }

        /// <summary>
        /// Pops whatever page is currently on top of the stack.
        /// </summary>
        private Task<Page> PopPage()
        {
            var page = this.NavigationPage?.Navigation?.NavigationStack?.LastOrDefault();
            return this.PopPage(page);
        }

        /// <summary>
        /// Navigates by view type with no view model type. PushAsync therefore relies on the view's
        /// existing BindingContext or the naming convention to find a view model.
        /// </summary>
        public async Task NavigateToViewAsync(Type viewType, object parameter = null, bool animated = true)
        {
            if (!await this.CanClose())
            {
                return;
            }

            var view = ViewLocator.GetOrCreateViewType(viewType);

            await PushAsync(view, null ,parameter, animated);
        }

        public async Task NavigateToViewAsync<T>(object parameter = null, bool animated = true)
        {
            if (!await this.CanClose())
            {
                return;
            }

            await this.NavigateToViewAsync(typeof(T), parameter, animated);
        }


        /// <summary>
        /// Calls PopToRootAsync directly. The removed pages do not go through PopPage, so their
        /// view models are not deactivated, closed or disposed, and the root is not reactivated by
        /// this adapter.
        /// </summary>
        public async Task GoBackToRootAsync(bool animated = true)
        {
            if (!await this.CanClose())
            {
                return;
            }

            await this.NavigationPage.PopToRootAsync(animated);
        }

        /// <summary>
        /// Part of IReactiveObject; ReactiveUI's change helpers, such as RaiseAndSetIfChanged in
        /// CanPop, raise events through these two methods.
        /// </summary>
        public void RaisePropertyChanging(System.ComponentModel.PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        public void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}
