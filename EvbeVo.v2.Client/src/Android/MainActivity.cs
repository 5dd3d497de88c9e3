/*
 * Hosts the Xamarin.Forms app as its only Android activity and bridges device input into it.
 * OnCreate sets up the libraries, the notification channel, the foreground service and the app
 * taken from the IoC container. OnResume and OnPause register and unregister the two scan
 * broadcast receivers and the immersive-mode handler, and OnResume also enables NFC foreground
 * dispatch. Hardware key presses feed the IScanner key stream, NFC tags reach INfcReader through
 * OnNewIntent, and the back button acts only on the modal stack.
 */
using System;
using System.Linq;
using System.Reactive;
using Android;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using EvbeVo.v2.Client.Android.Dependencies;
using EvbeVo.v2.Client.Android.DeviceSpecific.PM80;
using EvbeVo.v2.Client.Android.DeviceSpecific.ZebraDataWedge;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.BusinessLogic.Navigation;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Views;
using Xamarin.Essentials;
using Android.Content.PM;
using Android.Nfc;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Data;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using Caliburn.Micro;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup;
using Splat;
using ZXing.Net.Mobile.Android;
using IoC = Caliburn.Micro.IoC;

namespace EvbeVo.v2.Client.Android
{
    /// <summary>
    /// SingleTask keeps one instance, so a relaunch arrives at OnNewIntent; the listed
    /// configuration changes are handled in place, so rotation does not rerun OnCreate. The Splash
    /// theme is replaced later through the app's OnChangeTheme callback.
    /// </summary>
    [Activity(Label = "Tornevel", 
        MainLauncher = true,
        Icon = "@mipmap/icon",
        Theme = "@style/MyTheme.Splash",
        WindowSoftInputMode = SoftInput.AdjustNothing | SoftInput.StateHidden,
        LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.ScreenSize
                               | ConfigChanges.Orientation
                               | ConfigChanges.ScreenLayout
                               | ConfigChanges.Keyboard
                               | ConfigChanges.KeyboardHidden)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Null when the device has no NFC hardware; OnResume checks this before enabling dispatch.
        /// </summary>
        private NfcAdapter mNfcAdapter;
        private EvbeVo.v2.Client.Android.DeviceSpecific.PM80.ScannerTrap.ScanResultReceiver _pm80Receiver;
        private EvbeVo.v2.Client.Android.DeviceSpecific.ZebraDataWedge.ScannerTrap.ScanResultReceiver _zebraReceiver;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                // A receiver left from an earlier OnCreate on this instance is disposed before a
                // new one is made; the new receivers are registered only in OnResume.
                _pm80Receiver?.Dispose();
                _pm80Receiver = new EvbeVo.v2.Client.Android.DeviceSpecific.PM80.ScannerTrap.ScanResultReceiver();
                
                _zebraReceiver?.Dispose();
                _zebraReceiver = new EvbeVo.v2.Client.Android.DeviceSpecific.ZebraDataWedge.ScannerTrap.ScanResultReceiver();
                
                mNfcAdapter = NfcAdapter.GetDefaultAdapter(this);
                
                Java.Lang.Thread.DefaultUncaughtExceptionHandler = new TALNOFEN4UncaughtExceptionHandler(Java.Lang.Thread.DefaultUncaughtExceptionHandler);

                Xamarin.Forms.Forms.SetFlags("CollectionView_Experimental");

                Platform.Init(this, savedInstanceState);
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
                Xamarin.Forms.Color.SetAccent(Xamarin.Forms.Color.FromHex("#FFFF8C00"));

                Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;

                ZXing.Net.Mobile.Forms.Android.Platform.Init();

                Popup.Init(this);

                Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);

                Acr.UserDialogs.UserDialogs.Instance = new TALNOFENUserDialogsImpl(() => CrossCurrentActivity.Current.Activity);

                // NotificationChannel exists only from API 26 (Android O); older versions post
                // notifications without a channel.
                if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var channel = new NotificationChannel("PERSIST", "Persist",
                        NotificationImportance.Default);

                    var manager = (NotificationManager)this.GetSystemService(NotificationService);
                    manager.CreateNotificationChannel(channel);
                }

                Intent serviceToStart = new Intent(this, typeof(ForceStartService)).
                    SetAction("EvbeVo.v2.Client.Android.action.START_SERVICE");
                StartService( serviceToStart );


                var app = IoC.Get<EvbeVo.v2.Client.Views.App>();
                app.OnChangeTheme = () =>
                {
                    SetTheme(Resource.Style.MyTheme);
                    Xamarin.Forms.Color.SetAccent(Xamarin.Forms.Color.FromHex("#FFFF8C00"));
                };
                // Replaces the AdjustNothing soft-input mode from the attribute with Resize; it
                // runs after the app is resolved, because Application.Current refers to that app.
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

                LoadApplication(app);

                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.ImmersiveSticky);

            }
            catch (Java.Lang.Exception error)
            {
                // Only Java exceptions are logged here, and they are rethrown, so startup still
                // fails.
                IoC.Get<IAPKLogger>().WriteError(error);

                throw;
            }
        }

        /// <summary>
        /// Re-applies hidden navigation and sticky immersive mode whenever the system UI visibility
        /// changes, for example when a swipe reveals the bars. It is subscribed in OnResume and
        /// removed in OnPause, so it acts only while the activity is in front.
        /// </summary>
        private void DecorViewOnSystemUiVisibilityChange(object sender, View.SystemUiVisibilityChangeEventArgs e)
        {
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.HideNavigation | SystemUiFlags.ImmersiveSticky);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Each receiver registered here is unregistered in OnPause, keeping the pair balanced
            // across every resume and pause.
            var filter = new IntentFilter("device.scanner.EVENT");
            RegisterReceiver(_pm80Receiver, filter);

            var filterZebra = new IntentFilter("nl.valdarex.v2.evbevo.SCAN");
            RegisterReceiver(_zebraReceiver, filterZebra);

            if (mNfcAdapter != null)
            {
                var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);
                var filters = new[] { tagDetected };
                // SingleTop brings a discovered tag back to this activity's OnNewIntent instead of
                // starting a new instance; the pending intent is Mutable because the system adds
                // the tag extras to it.
                var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);
                mNfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, null);
            }
            Window.DecorView.SystemUiVisibilityChange += DecorViewOnSystemUiVisibilityChange;
        }

        protected override async void OnPause()
        {
            base.OnPause();
            UnregisterReceiver(_pm80Receiver);
            UnregisterReceiver(_zebraReceiver);
            Window.DecorView.SystemUiVisibilityChange -= DecorViewOnSystemUiVisibilityChange;
            // Unregistration happens before the await; because this is async void, the save
            // finishes after OnPause has already returned.
            var ActivityTracking = IoC.Get<IActivityTracker>();
            await ActivityTracking.Save();
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // Results go to Xamarin.Essentials and PermissionsHandler before the base call, so
            // both see every permission answer.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override async void OnBackPressed()
        {
            // With one entry or fewer on the modal stack the press is ignored and the base is
            // never called, so back never closes the activity.
            var modalNavigation = IoC.Get<IModalNavigationService>();
            if (modalNavigation.ListStack().Count() > 1)
            {
                // The lambda runs the modal's back-button command only when one is set and
                // CanExecute(null) allows it; when SendBackPressed returns true, the top popup is
                // also popped.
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


        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Scan codes 478 and 479, negative key codes and Space go straight to the base handler
            // without reaching the scanner stream.
            if ((e.ScanCode >= 478 && e.ScanCode <= 479) || 
                keyCode < 0 ||
                keyCode ==  Keycode.Space)   
                return base.OnKeyDown(keyCode, e);

            // The meta state applies modifiers, so Shift with the A key yields 'A'; a key with no
            // printable character gives char 0, which is still pushed as a one-character string.
            var unicodeChar = (char)e.GetUnicodeChar(e.MetaState);

            IoC.Get<IScanner>()
                ?.KeyPressObservable
                ?.OnNext(unicodeChar.ToString());

            // The base handler runs for every key, so normal input still happens after forwarding.
            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnDestroy()
        {
            new CloseApplication().Close();
            base.OnDestroy();
        }


        protected override void OnNewIntent(Intent intent)
        {
            if (intent.Action == NfcAdapter.ActionTagDiscovered)
            {
                if (intent.GetParcelableExtra(NfcAdapter.ExtraTag) is Tag tag)
                {
                    // BitConverter.ToString renders the id bytes as hyphen-separated hex, so bytes
                    // 0x04, 0xA1, 0x3F become "04-A1-3F".
                    var tagId = BitConverter.ToString(tag.GetId());

                    IoC.Get<INfcReader>()?.OnNfcTagRead(tagId);
                }
            }
        }

    }
}
