// Stand-in for Android starting the app (Application.OnCreate, then MainActivity.OnCreate) and for
// its screen and keyboard: the text screen on standard output, typed commands from standard input.
// Settings: --data <folder> (or EVBEVO_DATA: where localstore.db, config.json and the preferences
// live; a new folder is a new device) and --sync-url <url> (or EVBEVO_SYNC_URL: the sync address
// the app starts with, when it has none yet).
using System;
using System.IO;
using AndroidHost.Screen;
using EvbeVo.v2.Shared.Common;
using Xamarin.Essentials;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("EVBEVO_DATA");
            var syncUrl = Environment.GetEnvironmentVariable("EVBEVO_SYNC_URL");
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                    data = args[++i];
                else if (args[i] == "--sync-url")
                    syncUrl = args[++i];
            }
            if (!string.IsNullOrEmpty(data))
                Environment.SetEnvironmentVariable("EVBEVO_DATA", Path.GetFullPath(data));
            if (!string.IsNullOrEmpty(syncUrl) && string.IsNullOrEmpty(Preferences.Get(Constantes.cPdaSyncUrl, null)))
                Preferences.Set(Constantes.cPdaSyncUrl, syncUrl);

            var screen = new TextScreen(Console.Out);
            var input = new LineInput(Console.In);
            var echo = Console.IsInputRedirected;

            var application = new HostApplication();
            application.OnCreate();
            var activity = new HostActivity(application, screen);
            activity.OnCreate();

            screen.Print("(" + TextScreen.cHelp + ")");
            screen.Settle();
            screen.Show();
            while (!screen.IsClosed)
            {
                if (!input.TryTake(out var line, 10))
                {
                    screen.Pump();
                    if (input.IsEnded)
                        break;
                    continue;
                }
                if (echo)
                    screen.Print("> " + line);
                screen.Execute(line);
                screen.Settle();
                if (!screen.IsClosed && !screen.HasDialog)
                    screen.Show();
            }
            activity.OnPause();
        }
    }
}
