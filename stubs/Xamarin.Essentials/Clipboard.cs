// Stand-in for Xamarin.Essentials.Clipboard (the served package throws on this host).
// The clipboard is held in the running program.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        static string mText;

        public static bool HasText => !string.IsNullOrEmpty(mText);

        public static Task SetTextAsync(string text)
        {
            mText = text;
            return Task.CompletedTask;
        }
    }
}
