/*
 * Implements the Android side of the app's platform services. These cover device identity,
 * connectivity and timing, and an update flow that downloads a zip, extracts one fixed entry and
 * hands it to the package installer. They also cover launching apps and files, a Bluetooth serial
 * reader whose lines go to the registered IScanner, soft-keyboard tracking, a foreground service,
 * storage paths and culture selection. Device and its nested download receiver share the
 * FileProvider authority constant. Localize keeps the chosen culture in a static field that every
 * instance reuses.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Android.Bluetooth;
using Plugin.CurrentActivity;
using AndroidURI = Android.Net.Uri;
using AndroidApp = Android.App.Application;
using DM = Android.App.DownloadManager;
using Android.Util;
using Java.Net;
using Android.Content;
using Android.Provider;
using Android;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.IO.Compression;
using System.Net;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Localization;
using EvbeVo.v2.Shared.Common;
using System.Reactive.Linq;
using Caliburn.Micro;

[assembly: Xamarin.Forms.Dependency(typeof(EvbeVo.v2.Client.Android.Dependencies.Device))]

namespace EvbeVo.v2.Client.Android.Dependencies
{
    /// <summary>
    /// Registered with the Xamarin.Forms DependencyService by the assembly attribute above, so
    /// shared code obtains it through that service.
    /// </summary>
    public class Device : IDevice
    {
        /// <summary>
        /// Backing field for Network, filled on first access.
        /// </summary>
        INetwork _network;
        /// <summary>
        /// FileProvider authority used by OpenFile and by the download receiver to build content
        /// URIs. GetUriForFile fails unless it matches a provider declared for the app.
        /// </summary>
        const string Authority = "nl.ignissoftware.v2.evbevo.fileprovider";
        public int AppDialogStyleId => Resource.Style.AlertDialogTheme;

        /// <summary>
        /// Calibrates AvgNanoTime by calling NanoTime 1000 times and dividing the elapsed time by
        /// 1000, loop overhead included. For example, 40,000 ns elapsed gives 40 ns per call.
        /// </summary>
        public Device()
        {
            // warm-up
            var dummyStart = NanoTime();
            for (var i = 0; i < 1000; i++)
            {
                var j = NanoTime();
            }

            var remain = (NanoTime() - dummyStart);
            AvgNanoTime = remain / 1000;
        }

        /// <summary>
        /// Prefers the Bluetooth adapter's name. A missing manager, adapter or name falls through
        /// to DeviceId. Both Java wrappers are disposed on return.
        /// </summary>
        public string DeviceName()
        {
            using BluetoothManager mgr = AndroidApp.Context.GetSystemService(global::Android.Content.Context.BluetoothService) as BluetoothManager;
            using BluetoothAdapter btadapter = mgr?.Adapter;
            return btadapter?.Name ?? DeviceId();
        }

        /// <summary>
        /// Picks the identifier by API level: exactly API 28 uses GetSerial, API 29 and later use
        /// the secure-settings Android ID, and older versions read the legacy Serial field.
        /// </summary>
        public string DeviceId()
        {
            if (global::Android.OS.Build.VERSION.SdkInt is global::Android.OS.BuildVersionCodes.P)
            {
                return global::Android.OS.Build.GetSerial();
            }
            else if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Q)
            {
                return Settings.Secure.GetString(AndroidApp.Context.ContentResolver, Settings.Secure.AndroidId);
            }

            // Uses the legacy Serial field unless it reads "UNKNOWN" in any letter case. Only that
            // value falls through to GetSerial.
            if (!(global::Android.OS.Build.Serial?.Equals("UNKNOWN", StringComparison.InvariantCultureIgnoreCase) ?? false))
            {
                return global::Android.OS.Build.Serial;
            }

            return global::Android.OS.Build.GetSerial();
        }

        /// <summary>
        /// Reads the active network. With no active network, or one that is not connected, it
        /// returns None. Otherwise the Android network type is cast to the enum, so its numeric
        /// value carries over unchanged.
        /// </summary>
        public Constantes.ConnectivityType GetConnectionType()
        {
            using var connectivityManager = AndroidApp.Context.GetSystemService(global::Android.Content.Context.ConnectivityService) as global::Android.Net.ConnectivityManager;
            var info = connectivityManager.ActiveNetworkInfo;
            return info != null && info.IsConnected ? (Constantes.ConnectivityType)info.Type : Constantes.ConnectivityType.None;
        }

        /// <summary>
        /// Set once by the constructor's calibration loop and never changed afterwards.
        /// </summary>
        public long AvgNanoTime
        {
            get;
        }

        /// <summary>
        /// Java's monotonic clock has an arbitrary origin, so only differences between two readings
        /// are meaningful.
        /// </summary>
        public long NanoTime()
        {
            return Java.Lang.JavaSystem.NanoTime();
        }

        public void LogTrace(string tag, string message)
        {
            Log.Info(tag, message);
        }

        /// <summary>
        /// This is the build display string, not the numeric SDK level.
        /// </summary>
        public string OSVersion => global::Android.OS.Build.Display;

        /// <summary>
        /// Queues a DownloadManager download of the zip into the public Downloads folder under a
        /// fixed name, then registers a receiver that finishes the install. True means the download
        /// was queued, not that anything was installed. Any exception is logged and gives false.
        /// </summary>
        public bool InstallUpdate(string urltoZip)
        {
            try
            {
                var dirDownload = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads);
                string destination = dirDownload + "/";
                string fileName = "Tornevel.zip";
                destination += fileName;
                using var uri = global::Android.Net.Uri.Parse("file://" + destination);
                using var file = new global::Java.IO.File(destination);
                // Removes an earlier archive at the fixed path before the new download is queued.
                if (file.Exists())
                {
                    file.Delete();
                }
                using var request = new DM.Request(global::Android.Net.Uri.Parse(urltoZip));
                using var _ = request.SetDescription(AppResources.TornevelAppUpdate);
                using var _1 = request.SetTitle(AppResources.TornevelAppUpdate);
                using var _2 = request.SetDestinationUri(uri);
                using (DM manager = (DM)AndroidApp.Context.GetSystemService(global::Android.Content.Context.DownloadService))
                {
                    manager.Enqueue(request);
                }
                // The receiver gets the destination path so it can find both the archive and the
                // folder to extract into.
                var receiver = new DownloadCompleteReceiver
                {
                    DownloadedUri = destination
                };
                // This registration links the download-complete broadcast to the install step. The
                // receiver unregisters itself in OnReceive.
                using var intentReceiver = AndroidApp.Context.RegisterReceiver(receiver, new IntentFilter(DM.ActionDownloadComplete));
                return true;
            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex);
            }
            return false;
        }

        /// <summary>
        /// Handles the download-complete broadcast. It extracts the file, asks for install
        /// permission when needed, and starts the system installer.
        /// </summary>
        class DownloadCompleteReceiver : global::Android.Content.BroadcastReceiver
        {
            public DownloadCompleteReceiver()
            {
            }

            /// <summary>
            /// JNI constructor that Xamarin.Android uses when it has to wrap an existing Java
            /// instance of this receiver.
            /// </summary>
            public DownloadCompleteReceiver(IntPtr handlePtr, global::Android.Runtime.JniHandleOwnership jni) : base(handlePtr, jni)
            {
            }

            internal string DownloadedUri { get; set; }
            /// <summary>
            /// The extracted file lives beside the zip under the fixed entry name. For example,
            /// ".../Download/x.zip" gives ".../Download/" plus that name. Being async void,
            /// exceptions after extraction are not caught here.
            /// </summary>
            public override async void OnReceive(Context context, Intent intent)
            {
                var uri = Path.GetDirectoryName(DownloadedUri) + "/Tornevel.talnofen";
                using var file = new Java.IO.File(uri);
                bool result;
                try
                {
                    result = await Unzip(DownloadedUri, Path.GetDirectoryName(DownloadedUri));
                }
                catch (Exception)
                {
                    result = false;
                }
                // When extraction fails or throws, the receiver unregisters and stops without
                // launching any installer.
                if (!result)
                {
                    context.UnregisterReceiver(this);
                    return;
                }
                // From API 26 an app needs the unknown-sources grant to request installs. If it is
                // missing, this package's settings page is opened, and the installer intent below
                // is still sent afterwards.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    if (!context.PackageManager.CanRequestPackageInstalls())
                    {
                        using var intenSecurity = new Intent(global::Android.Provider.Settings.ActionManageUnknownAppSources)
                        .SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop)
                        .SetData(global::Android.Net.Uri.Parse("package:" + context.ApplicationInfo.PackageName));
                        context.StartActivity(intenSecurity);
                    }
                }
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 24)
                {
                    using var uriFile = FileProvider.GetUriForFile(context, Device.Authority, file);
                    using Intent intentnougat = new Intent(Intent.ActionInstallPackage)
                        .SetDataAndType(uriFile, "application/vnd.android.package-archive")
                    .SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
                    context.StartActivity(intentnougat);
                    context.UnregisterReceiver(this);
                    return;
                }
                // Below API 24 a plain file URI is accepted by the installer.
                using var uritemp = global::Android.Net.Uri.FromFile(file);
                using Intent intent2 = new Intent(Intent.ActionView)
                .SetDataAndType(uritemp, "application/vnd.android.package-archive")
                .SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
                context.StartActivity(intent2);
                context.UnregisterReceiver(this);
            }
        }

        /// <summary>
        /// Returns false only when the zip does not exist. The previous output is deleted first
        /// because FileMode.CreateNew throws if the target file already exists.
        /// </summary>
        public static async Task<bool> Unzip(string zipFile, string targetDirectory)
        {
            if (!File.Exists(zipFile))
            {
                return false;
            }
            var path = targetDirectory + "/Tornevel.talnofen";
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // The archive is opened read-only and disposed, together with its file stream, when
            // the method ends.
            using var z = new ZipArchive(File.Open(zipFile, FileMode.Open), ZipArchiveMode.Read);
            var entry = z.GetEntry("Tornevel.talnofen");
            using var stream = entry?.Open();
            using var writeStream = File.Open(path, FileMode.CreateNew);
            if (stream != null)
            {
                await stream.CopyToAsync(writeStream);
            }
            return true;
        }

        /// <summary>
        /// The AndroidNetwork is created on first access and then reused.
        /// </summary>
        public INetwork Network => _network ?? (_network = new AndroidNetwork());

        /// <summary>
        /// Toggles the keep-screen-on flag on the current activity's window. With no current
        /// activity, nothing happens.
        /// </summary>
        public void SetAwakeState(bool state)
        {
            var window = CrossCurrentActivity.Current.Activity?.Window;
            if (state)
            {
                window?.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        /// <summary>
        /// Starts the package's launch intent if one exists, otherwise opens its store page through
        /// a market: URI. NewTask is required because the activity is started from the application
        /// context. Any exception, such as no app handling the URI, gives false.
        /// </summary>
        public bool LaunchApp(string PackageName)
        {
            try
            {
                using var launchIntent = AndroidApp.Context.PackageManager.GetLaunchIntentForPackage(PackageName);
                if (launchIntent != null)
                {
                    using (launchIntent.AddFlags(ActivityFlags.NewTask))
                        AndroidApp.Context.StartActivity(launchIntent);
                    return true;
                }
                using var intent = new Intent(Intent.ActionView)
                    .AddFlags(ActivityFlags.NewTask)
                    .SetData(global::Android.Net.Uri.Parse("market://details?id=" + PackageName));
                AndroidApp.Context.StartActivity(intent);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Shares the file through the FileProvider and opens it with a MIME type derived from the
        /// extension, dot included; "/x/report.pdf" yields ".pdf". A path without a dot makes
        /// Substring(-1) throw, so the method returns false.
        /// </summary>
        public bool OpenFile(string filePath)
        {
            try
            {
                using var file = new global::Java.IO.File(filePath);
                using var fileuri = FileProvider.GetUriForFile(AndroidApp.Context, Authority, file);
                using var intent = new Intent(Intent.ActionView)
                    .SetDataAndType(fileuri, MimeTypeMap.GetMimeType(filePath.Substring(filePath.LastIndexOf('.'))))
                    .SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission);
                AndroidApp.Context.StartActivity(intent);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Connects to a bonded Bluetooth device and streams text lines from it to the registered
        /// IScanner. Every failure along the way is shown as a toast instead of propagating.
        /// </summary>
        public async Task EngageBluetoothSPPScanner()
        {
            try
            {
                var adapter = BluetoothAdapter.DefaultAdapter;
                if (adapter == null)
                {
                    throw new Exception("No Bluetooth adapter found.");
                }

                if (!adapter.IsEnabled)
                {
                    throw new Exception("Bluetooth adapter is not enabled.");
                }
                // A saved device name skips the picker entirely.
                var dev = Xamarin.Essentials.Preferences.Get("DEFAULT_SCANNER", null);
                // The action sheet lists bonded device names. The "CANCEL" label comes back when
                // the user cancels, which the next check catches.
                dev ??= await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync("BluetoothDevice", "CANCEL", null, null, adapter.BondedDevices.Select(bd => bd.Name).ToArray());
                if (dev == "CANCEL")
                {
                    return;
                }
                // Takes the first bonded device whose name matches exactly.
                var device = adapter.BondedDevices.Where(bd => bd.Name == dev).FirstOrDefault();
                if (device == null)
                {
                    throw new Exception("Named device not found.");
                }

                // Opens an RFCOMM socket to the fixed service UUID and connects before any reading
                // starts.
                var _socket = device.CreateRfcommSocketToServiceRecord(Java.Util.UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));
                await _socket.ConnectAsync();
                // Reads lines endlessly and groups those arriving within each 250 ms window. Each
                // group is joined with newlines, empty or whitespace-only groups are dropped, and
                // the rest are broadcast. For example, "A" and "B" in one window become a single
                // "A\nB". Stream errors show as a toast.
                Observable.Using(() => new Java.IO.BufferedReader(new Java.IO.InputStreamReader(_socket.InputStream)), reader => Observable.While(() => true, Observable.FromAsync(reader.ReadLineAsync)))
                .Buffer(TimeSpan.FromMilliseconds(250))
                .Where(c => c.Count > 0)
                .Select(c => string.Join('\n', c))
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Subscribe(c =>
                {
                    IoC.Get<IScanner>()?.BroadcastScan(c);
                }, ex => Acr.UserDialogs.UserDialogs.Instance.Toast(ex?.Message));
                // Once reading has started, the user is offered to save the choice, but only if no
                // default is stored yet.
                if (!Xamarin.Essentials.Preferences.ContainsKey("DEFAULT_SCANNER"))
                {
                    if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("Save?", null, AppResources.Yes, AppResources.No))
                        Xamarin.Essentials.Preferences.Set("DEFAULT_SCANNER", dev);
                }
            }
            catch (Exception ex)
            {
                // Any setup failure, including the thrown "not found" or "not enabled" cases, ends
                // up here as a toast.
                Acr.UserDialogs.UserDialogs.Instance.Toast(ex?.Message);
            }
            return;
        }

        /// <summary>
        /// Network checks run through DNS resolution and HTTP HEAD requests.
        /// </summary>
        public class AndroidNetwork : INetwork
        {
            private readonly object lockObject = new object();
            /// <summary>
            /// Resolves the host part of the given string on the thread pool, so the input must be
            /// an absolute URL. It returns true when resolution succeeds and false for an unknown
            /// host. Other exceptions fault the returned task.
            /// </summary>
            public Task<bool> IsReachable(string host, TimeSpan timeout)
            {
                return Task.Run(() =>
                {
                    try
                    {
                        using InetAddress inet = InetAddress.GetByName(new Uri(host).Host);
                                return inet != null;
                            }
                        catch (UnknownHostException)
                        {
                            return false;
                        }
                    }
                );
            }

            /// <summary>
            /// Sends a HEAD request and returns true when any response arrives. WebException, which
            /// is thrown for failed connections and error status codes, gives false.
            /// </summary>
            public async Task<bool> UrlExists(string url, TimeSpan timeout)
            {
                try
                {
                    var webRequest = WebRequest.Create(url);
                    webRequest.Method = "HEAD";

                    var response = await webRequest.GetResponseAsync();
                    return true;
                }
                catch (WebException)
                {
                    // Address not found
                    return false;
                }
            }
        }

        /// <summary>
        /// Does nothing on Android.
        /// </summary>
        public void AssistCurrentActivityResizing()
        {
        }

        public void UnassistCurrentActivityResizing()
        {
            // nothing to do here
        }

    }

    /// <summary>
    /// Registers itself as a global-layout listener on the current activity's decor view at
    /// construction. It raises KeyboardIsShown and KeyboardIsHidden only when the keyboard state
    /// changes.
    /// </summary>
    public class KeyboardService : Java.Lang.Object, IKeyboardService, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private bool disposed;
        private InputMethodManager inputMethodManager;
        /// <summary>
        /// The last reported state, so repeated layouts in the same state raise no event.
        /// </summary>
        private bool wasShown;

        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;

        public KeyboardService()
        {
            GetInputMethodManager();
            SubscribeEvents();
        }

        /// <summary>
        /// Refreshes the manager if needed, then compares IsAcceptingText with the last reported
        /// state. A change from false to true raises KeyboardIsShown once; further layouts while
        /// shown raise nothing.
        /// </summary>
        public void OnGlobalLayout()
        {
            GetInputMethodManager();

            if (!wasShown && IsCurrentlyShown())
            {
                KeyboardIsShown?.Invoke(this, EventArgs.Empty);
                wasShown = true;
            }
            else if (wasShown && !IsCurrentlyShown())
            {
                KeyboardIsHidden?.Invoke(this, EventArgs.Empty);
                wasShown = false;
            }
        }

        /// <summary>
        /// ToggleSoftInput flips the keyboard, so calling this while it is already shown can hide
        /// it.
        /// </summary>
        public void ShowKeyboard()
        {
            inputMethodManager?.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// Forces the keyboard for the view currently focused in the current activity.
        /// </summary>
        public void ShowForced()
        {
            inputMethodManager.ShowSoftInput(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.CurrentFocus, ShowFlags.Forced);
        }

        /// <summary>
        /// Runs its body once. Managed disposal releases the manager and removes the listener from
        /// the current activity's decor view before the base Java object is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            if (disposing)
            {
                inputMethodManager?.Dispose();
                UnSubscribeEvents();
            }

            base.Dispose(disposing);
        }

        protected virtual void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        private bool IsCurrentlyShown()
        {
            return inputMethodManager.IsAcceptingText;
        }

        /// <summary>
        /// Fetches a fresh InputMethodManager when there is none or its Java handle has been
        /// released, disposing the old wrapper first.
        /// </summary>
        private void GetInputMethodManager()
        {
            if (inputMethodManager == null || inputMethodManager.Handle == IntPtr.Zero)
            {
                inputMethodManager?.Dispose();
                inputMethodManager = CrossCurrentActivity.Current.AppContext.GetSystemService(global::Android.Content.Context.InputMethodService) as InputMethodManager;
            }
        }

        private void SubscribeEvents()
        {
            CrossCurrentActivity.Current.Activity.Window.DecorView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        private void UnSubscribeEvents()
        {
            CrossCurrentActivity.Current.Activity.Window.DecorView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Builds a KeyEvent that carries the whole string as characters and dispatches it to the
        /// current activity's decor view. The event is disposed in finally even if dispatch throws.
        /// </summary>
        public void SendText(string text)
        {
            KeyEvent evt = new KeyEvent(DateTimeOffset.Now.ToUnixTimeSeconds(), text, 0, KeyEventFlags.SoftKeyboard);
            try
            {
                CrossCurrentActivity.Current.Activity.Window.DecorView.DispatchKeyEvent(evt);
            }
            finally
            {
                evt?.Dispose();
            }
        }
    }

    /// <summary>
    /// A foreground service kept alive by an ongoing notification that includes a Stop action.
    /// </summary>
    [global::Android.App.Service]
    public class ForceStartService : global::Android.App.Service
    {
        /// <summary>
        /// The same notification id is used by StartForeground and by the Cancel call in OnDestroy.
        /// </summary>
        public const int SERVICE_RUNNING_NOTIFICATION_ID = 10000;
        public const string SERVICE_STARTED_KEY = "has_service_been_started";
        public const string BROADCAST_MESSAGE_KEY = "broadcast_message";
        public const string NOTIFICATION_BROADCAST_ACTION = "EvbeVo.v2.Client.Android.Notification.Action";
        public const string ACTION_START_SERVICE = "EvbeVo.v2.Client.Android.action.START_SERVICE";
        public const string ACTION_STOP_SERVICE = "EvbeVo.v2.Client.Android.action.STOP_SERVICE";
        public const string ACTION_MAIN_ACTIVITY = "EvbeVo.v2.Client.Android.action.MAIN_ACTIVITY";
        private bool isStarted;

        /// <summary>
        /// A null intent or action counts as a start, which covers a sticky restart. isStarted
        /// stops a second StartForeground. The stop action removes the notification and stops the
        /// service. Sticky asks the system to restart the service if it is killed.
        /// </summary>
        public override global::Android.App.StartCommandResult OnStartCommand(global::Android.Content.Intent intent, global::Android.App.StartCommandFlags flags, int startId)
        {
            switch (intent?.Action)
            {
                case null:
                case ACTION_START_SERVICE:
                    if (!isStarted)
                    {
                        RegisterForegroundService();
                        isStarted = true;
                    }
                    break;
                case ACTION_STOP_SERVICE:
                    StopForeground(true);
                    StopSelf();
                    isStarted = false;
                    break;
            }
            return global::Android.App.StartCommandResult.Sticky;
        }

        /// <summary>
        /// Binding is not supported.
        /// </summary>
        public override global::Android.OS.IBinder OnBind(global::Android.Content.Intent intent)
        {
            return null;
        }

        /// <summary>
        /// Removes the ongoing notification and resets the start flag before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            var notificationManager = (global::Android.App.NotificationManager)GetSystemService(NotificationService);
            notificationManager.Cancel(SERVICE_RUNNING_NOTIFICATION_ID);
            isStarted = false;
            base.OnDestroy();
        }

        /// <summary>
        /// Builds the ongoing notification on channel id "PERSIST" and promotes the service to the
        /// foreground with it.
        /// </summary>
        private void RegisterForegroundService()
        {
            global::Android.App.Notification notification = new AndroidX.Core.App.NotificationCompat.Builder(this, "PERSIST")
                .SetContentTitle("Tornevel")
                .SetContentText("persist")
                .SetOngoing(true)
                .AddAction(BuildStopServiceAction()).Build();
            StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);
        }

        /// <summary>
        /// The Stop button sends ACTION_STOP_SERVICE back to this same service through an immutable
        /// PendingIntent.
        /// </summary>
        private AndroidX.Core.App.NotificationCompat.Action BuildStopServiceAction()
        {
            var stopServiceIntent = new Intent(this, GetType());
            stopServiceIntent.SetAction(ForceStartService.ACTION_STOP_SERVICE);
            var stopServicePendingIntent = global::Android.App.PendingIntent.GetService(this, 0, stopServiceIntent, global::Android.App.PendingIntentFlags.Immutable);
            return new AndroidX.Core.App.NotificationCompat.Action.Builder(global::Android.Resource.Drawable.IcMediaPause, "Stop", stopServicePendingIntent).Build();
        }
    }

    /// <summary>
    /// File access based on System.IO. Parent folders are created before each write.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        private const string cFolderName = "Tornevel";
        private readonly Context mContext;

        public FileHelper()
        {
            mContext = AndroidApp.Context;
        }

        /// <summary>
        /// Checks, without requesting, the read-storage permission. On API 29+ with an existing
        /// app-specific external folder it uses a subfolder there. Below API 29 with external
        /// storage present it uses a subfolder on shared storage. Otherwise it uses the app data
        /// folder. Either storage subfolder is created when missing, and the filename is appended.
        /// </summary>
        public async Task<string> GetLocalFilePath(string filename)
        {
            var filesAndroidData = mContext.GetExternalFilesDir(null);

            string path;
            var hasStoragePermission = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>();
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Q && filesAndroidData != null && filesAndroidData.Exists() && hasStoragePermission == Xamarin.Essentials.PermissionStatus.Granted)
            {
                //external app specific storage: android10 can write without asking for storage permission
                path = System.IO.Path.Combine(filesAndroidData.Path, cFolderName);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            else if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Q
                && global::Android.OS.Environment.ExternalStorageDirectory != null 
                && global::Android.OS.Environment.ExternalStorageDirectory.Exists() 
                && hasStoragePermission == Xamarin.Essentials.PermissionStatus.Granted)
            {
                path = System.IO.Path.Combine(global::Android.OS.Environment.ExternalStorageDirectory.Path, cFolderName);                
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            else
            {
                // internal storage only
                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            return System.IO.Path.Combine(path, filename);
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Writes synchronously and then returns an already completed task.
        /// </summary>
        public Task WriteAllText(string path, string text)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return Task.FromResult<bool>(true);
        }

        public void WriteBytes(string path, byte[] bytes)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Without read permission, a path outside the app data folder returns an empty string
        /// instead of being read. Otherwise a missing file throws as File.ReadAllText does.
        /// </summary>
        public async Task<string> ReadAllText(string path)
        {
            var hasStoragePermission = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>();
            if (hasStoragePermission != Xamarin.Essentials.PermissionStatus.Granted
                && !path.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)))
            {
                return string.Empty;
            }
            return File.ReadAllText(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Reads the whole source into memory before writing it. Errors are printed to the console
        /// and rethrown unchanged.
        /// </summary>
        public void Copy(string fromFilePath, string toFilePath)
        {
            try
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(toFilePath));
                byte[] bytes = File.ReadAllBytes(fromFilePath);
                File.WriteAllBytes(toFilePath, bytes);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
    }

    public class Localize : EvbeVo.v2.Client.Localization.ILocalize
    {
        /// <summary>
        /// Applies the culture to the current thread's formatting and UI cultures and sets the Java
        /// default locale from the culture name, for example "nl-NL".
        /// </summary>
        public void SetLocale(System.Globalization.CultureInfo ci)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            Java.Util.Locale.Default = new Java.Util.Locale(ci.Name);
        }

        /// <summary>
        /// Static cache shared by all instances. The first computed culture is returned on every
        /// later call.
        /// </summary>
        public static System.Globalization.CultureInfo currentCulture;
        /// <summary>
        /// Keeps only the language part of the UI culture, so "fr_CA" becomes "fr" and then
        /// "fr-FR". Unlisted languages such as "de" map to "nl-NL", as does a culture that cannot
        /// be created.
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentCultureInfo()
        {
            if (currentCulture != null)
            {
                return currentCulture;
            }
            System.Globalization.CultureInfo ci;
            try
            {
                string netLanguage = System.Globalization.CultureInfo.CurrentUICulture.ToString().Replace("_", "-").Split('-')[0];
                // get the two-digit language specifier, and covert it into a valid locale we support
                switch (netLanguage)
                {
                    case "en":
                        netLanguage = "en-US"; // English
                        break;
                    case "nl":
                        netLanguage = "nl-NL"; // Dutch
                        break;
                    case "fr":
                        netLanguage = "fr-FR"; // French
                        break;
                    default:
                        netLanguage = "nl-NL"; // all other languages default to Dutch
                        break;
                }
                ci = new System.Globalization.CultureInfo(netLanguage);
            }
            catch (System.Globalization.CultureNotFoundException)
            {                
                ci = new System.Globalization.CultureInfo("nl-NL");
            }
            // Forces a dot decimal separator on the cached culture, so 1.5 formats as "1.5" even
            // under nl-NL.
            ci.NumberFormat.NumberDecimalSeparator = ".";
            currentCulture = ci;

            return ci;
        }
    }
}
