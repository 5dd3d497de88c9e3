// Stand-in for Xamarin.Forms.Forms.Init of the Android platform: sets up Forms on a host that
// has no screen, with the calling thread as the main thread.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost.Headless
{
    public static class HeadlessForms
    {
        public static HeadlessPlatformServices PlatformServices { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(string runtimePlatform = Device.Android)
        {
            MainThreadLoop.Attach();
            if (IsInitialized)
                return;

            PlatformServices = new HeadlessPlatformServices(runtimePlatform);
            Device.PlatformServices = PlatformServices;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            // Scans the loaded assemblies for [assembly: Dependency], effects and style sheets, as
            // the Android Forms.Init does; there are no renderers to register. Xamarin.Forms.Xaml is
            // loaded first: its resource loader (style sheets, XAML resources) is one of them.
            _ = typeof(Xamarin.Forms.Xaml.Extensions).Assembly;
            Registrar.RegisterAll(Array.Empty<Type>());
            IsInitialized = true;
        }
    }
}
