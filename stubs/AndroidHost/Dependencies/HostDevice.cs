// Stand-in for the Android head's Dependencies/Device.cs (IDevice): the device is this host. It has
// no Bluetooth adapter, no package installer and no other apps; what it would open is written to
// opened.txt in the data folder (as the Essentials stand-in's Launcher does).
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Shared.Common;
using Xamarin.Essentials;

namespace AndroidHost.Dependencies
{
    public class HostDevice : IDevice
    {
        /// <summary>
        /// The device id the server stand-in's seed knows (its module rows carry MD5 of it).
        /// </summary>
        public const string cDeviceId = "host-device";

        static readonly HttpClient sHttp = new HttpClient();
        INetwork _network;

        public HostDevice()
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

        public int AppDialogStyleId => 0;

        // No Bluetooth adapter: the name is the device id, as on Android without one.
        public string DeviceName() => DeviceId();

        public string DeviceId() => cDeviceId;

        public string OSVersion => RuntimeInformation.OSDescription;

        public INetwork Network => _network ?? (_network = new HostNetwork());

        // The host reaches its server over the wired network it runs on (as the Connectivity stand-in says).
        public Constantes.ConnectivityType GetConnectionType() => Constantes.ConnectivityType.Ethernet;

        public long AvgNanoTime { get; }

        public long NanoTime() => (long)(Stopwatch.GetTimestamp() * (1_000_000_000.0 / Stopwatch.Frequency));

        public void LogTrace(string tag, string message) => Trace.WriteLine(message, tag);

        // No screen to keep awake.
        public void SetAwakeState(bool state)
        {
        }

        /// <summary>
        /// Downloads the update into Download/ of the data folder and unpacks Tornevel.talnofen there;
        /// the host has no package installer, so the unpacked file is named in opened.txt.
        /// </summary>
        public bool InstallUpdate(string urltoZip)
        {
            try
            {
                var folder = Path.Combine(FileSystem.AppDataDirectory, "Download");
                Directory.CreateDirectory(folder);
                var zip = Path.Combine(folder, "Tornevel.zip");
                Task.Run(async () =>
                {
                    File.WriteAllBytes(zip, await sHttp.GetByteArrayAsync(urltoZip));
                    using (var archive = ZipFile.OpenRead(zip))
                    {
                        var entry = archive.GetEntry("Tornevel.talnofen");
                        if (entry == null)
                            return;
                        var path = Path.Combine(folder, "Tornevel.talnofen");
                        entry.ExtractToFile(path, true);
                        await Launcher.OpenAsync(new Uri(path));
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Caliburn.Micro.IoC.Get<IAPKLogger>().WriteError(ex);
            }
            return false;
        }

        // No other apps on this host: the store page is opened, as on Android for a missing app.
        public bool LaunchApp(string PackageName)
        {
            Launcher.OpenAsync("market://details?id=" + PackageName);
            return true;
        }

        public bool OpenFile(string filePath)
        {
            try
            {
                Launcher.OpenAsync(new Uri(Path.GetFullPath(filePath)));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The host has no Bluetooth adapter; Android's code reports that in a toast.
        public Task EngageBluetoothSPPScanner()
        {
            Acr.UserDialogs.UserDialogs.Instance.Toast("No Bluetooth adapter found.");
            return Task.CompletedTask;
        }

        public void AssistCurrentActivityResizing()
        {
        }

        public void UnassistCurrentActivityResizing()
        {
        }

        public class HostNetwork : INetwork
        {
            public async Task<bool> IsReachable(string host, TimeSpan timeout)
            {
                try
                {
                    var addresses = await Dns.GetHostAddressesAsync(new Uri(host).Host);
                    return addresses.Length > 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public async Task<bool> UrlExists(string url, TimeSpan timeout)
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Head, url))
                    using (var response = await sHttp.SendAsync(request))
                        return response.IsSuccessStatusCode;
                }
                catch (Exception)
                {
                    // Address not found
                    return false;
                }
            }
        }
    }
}
