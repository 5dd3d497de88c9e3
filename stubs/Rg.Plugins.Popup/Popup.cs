// Stand-in for Rg.Plugins.Popup.Popup (the plugin's start and the back key hook of the Android
// head), Rg.Plugins.Popup.Extensions (popups from a page's INavigation) and
// Rg.Plugins.Popup.Enums, namespaces the app imports.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// The back key: the top popup gets it first and closes (on the main thread, after the caller)
        /// unless it handles it; with no popup open the given back action runs. Says whether a popup
        /// took it.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var page = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (page == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }

            // The removal comes after the caller's own handling (MainActivity pops the popup through
            // the app's popup navigation first), so it skips a page no longer on the stack.
            if (!page.SendBackButtonPressed())
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (PopupNavigation.Instance.PopupStack.Contains(page))
                        PopupNavigation.Instance.RemovePageAsync(page);
                });
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
