// Stand-in for Xamarin.Forms.Platform.Android's platform services (Device.PlatformServices) on a
// host without a screen: main-thread work and timers go to MainThreadLoop.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Headless
{
    public class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient sHttp = new HttpClient();

        public HeadlessPlatformServices(string runtimePlatform)
        {
            RuntimePlatform = runtimePlatform;
        }

        public bool IsInvokeRequired => !MainThreadLoop.IsMainThread;

        /// <summary>
        /// Always Light in this stub, where Android reads the night mode of the device
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform { get; }

        /// <summary>
        /// Set by whoever shows the screen; Device.OpenUri hands it the address.
        /// </summary>
        public Action<Uri> OpenUri { get; set; }

        /// <summary>
        /// Raised when the app asks to quit (Application.Quit).
        /// </summary>
        public event EventHandler QuitRequested;

        public void BeginInvokeOnMainThread(Action action) => MainThreadLoop.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // The sizes Android gives the named font sizes, in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, where Android looks the name up among its
        /// system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await sHttp.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Throws in this stub, where Android hands out the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication()
            => throw new NotSupportedException("The headless platform keeps no isolated storage.");

        /// <summary>
        /// When OpenUri is unset, nothing happens in this stub, where Android starts an activity
        /// for the address.
        /// </summary>
        public void OpenUriAction(Uri uri) => OpenUri?.Invoke(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThreadLoop.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => QuitRequested?.Invoke(this, EventArgs.Empty);

        // Nothing is drawn, so a view measures as what it requests.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Max(0, view.WidthRequest), Math.Max(0, view.HeightRequest)));
    }
}
