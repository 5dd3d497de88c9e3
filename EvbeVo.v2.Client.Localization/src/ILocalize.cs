using System.Globalization;

namespace EvbeVo.v2.Client.Localization
{
    /// <summary>
    /// Platform service (DependencyService) that reads and sets the culture of the app.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
