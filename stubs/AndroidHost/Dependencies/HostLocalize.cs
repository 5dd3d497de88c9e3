// Stand-in for the Android head's Localize (ILocalize): the culture from the host's UI language,
// mapped to the languages the app has (en-US, nl-NL, fr-FR; others Dutch), with '.' as decimal
// separator, as on Android.
using System.Globalization;
using System.Threading;
using EvbeVo.v2.Client.Localization;

namespace AndroidHost.Dependencies
{
    public class HostLocalize : ILocalize
    {
        public static CultureInfo currentCulture;

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            if (currentCulture != null)
            {
                return currentCulture;
            }
            CultureInfo ci;
            try
            {
                string netLanguage = CultureInfo.CurrentUICulture.ToString().Replace("_", "-").Split('-')[0];
                switch (netLanguage)
                {
                    case "en":
                        netLanguage = "en-US";
                        break;
                    case "fr":
                        netLanguage = "fr-FR";
                        break;
                    default:
                        netLanguage = "nl-NL";
                        break;
                }
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                ci = new CultureInfo("nl-NL");
            }
            ci.NumberFormat.NumberDecimalSeparator = ".";
            currentCulture = ci;

            return ci;
        }
    }
}
