// Stand-in for the Android head's MainActivity: Forms on the headless platform, the dialogs on the
// text screen, popups, the platform services the head registers, then App from the container and its
// main page on the screen. The back key, the key-wedge scanner and pause/close go through the same
// calls as on Android.
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost.Dependencies;
using AndroidHost.Headless;
using AndroidHost.Screen;
using Caliburn.Micro;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Controls.FastCell;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Client.Views;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public class HostActivity
    {
        // The subscriber of Forms' page alerts: one for the process, each start takes them over.
        private static readonly object sAlerts = new object();

        private readonly HostApplication mApplication;

        public HostActivity(HostApplication application, TextScreen screen)
        {
            mApplication = application;
            Screen = screen;
        }

        public TextScreen Screen { get; }

        public App App { get; private set; }

        public void OnCreate()
        {
            // Forms.SetFlags before Forms.Init, as on Android.
            HeadlessForms.Init();
            Device.SetFlags(new[] { "CollectionView_Experimental" });
            Color.SetAccent(Color.FromHex("#FFFF8C00"));

            // Popup.Init: the popup stand-in keeps its stack without a platform.

            Acr.UserDialogs.UserDialogs.Instance = new TextUserDialogs(Screen);
            // Page.DisplayAlert sends "Xamarin.SendAlert" to the platform, which shows it as a dialog.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(sAlerts, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(sAlerts, Page.AlertSignalName, async (page, alert) =>
            {
                var dialogs = Acr.UserDialogs.UserDialogs.Instance;
                if (alert.Accept != null)
                    alert.SetResult(await dialogs.ConfirmAsync(alert.Message, alert.Title, alert.Accept, alert.Cancel));
                else
                {
                    await dialogs.AlertAsync(alert.Message, alert.Title, alert.Cancel);
                    alert.SetResult(false);
                }
            });
            Screen.BackPressed = OnBackPressed;
            Screen.KeyWedgeScan = OnKeyDown;
            Screen.UnhandledException = mApplication.OnMainLoopException;

            // The head's platform services (the Android head has them in Dependencies/Device.cs);
            // App copies the DependencyService registrations into its container.
            DependencyService.Register<IDevice, HostDevice>();
            DependencyService.Register<IFileHelper, HostFileHelper>();
            DependencyService.Register<ILocalize, HostLocalize>();
            DependencyService.Register<IKeyboardService, HostKeyboardService>();
            DependencyService.Register<ICloseApplication, HostCloseApplication>();
            DependencyService.Register<IFastCellCache, HostFastCellCache>();

            var app = IoC.Get<App>();
            app.OnChangeTheme = () =>
            {
                Color.SetAccent(Color.FromHex("#FFFF8C00"));
            };

            // LoadApplication: the app's main page is shown once App has set it.
            App = app;
            Application.Current = app;
            var limit = DateTime.UtcNow.AddSeconds(60);
            while (app.MainPage == null && DateTime.UtcNow < limit)
            {
                if (Screen.Pump() == 0)
                    System.Threading.Thread.Sleep(10);
            }
            app.MainPage?.SendAppearing();
        }

        public async Task OnBackPressed()
        {
            var modalNavigation = IoC.Get<IModalNavigationService>();
            // With only the root page on the modal stack, back does nothing, so the app is not
            // closed by back.
            if (modalNavigation.ListStack().Count() > 1)
            {
                if (Popup.SendBackPressed(() =>
                {
                    var command = modalNavigation.BackButton?.Command;
                    if (command != null && command.CanExecute(null))
                        command?.Execute(null);
                }))
                {
                    await IoC.Get<IAPKPopupNavigation>().PopAsync();
                }
            }
        }

        /// <summary>
        /// A key-wedge scanner types the code: each character goes to the scanner's key stream, as
        /// MainActivity.OnKeyDown sends them, ended by Enter.
        /// </summary>
        public void OnKeyDown(string code)
        {
            var scanner = IoC.Get<IScanner>();
            foreach (var unicodeChar in code + "\n")
                scanner?.KeyPressObservable?.OnNext(unicodeChar.ToString());
        }

        /// <summary>
        /// Leaving the app: OnPause saves the activity tracking, OnDestroy closes the application.
        /// </summary>
        public void OnPause()
        {
            try
            {
                var activityTracking = IoC.Get<IActivityTracker>();
                MainThreadLoop.Wait(activityTracking.Save());
            }
            catch (Exception ex)
            {
                mApplication.OnMainLoopException(ex);
            }
        }
    }
}
