// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation: keeps the popup stack above the app's
// pages; there is no screen, so showing a popup is its appearing and removing it its disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; set; } = new PopupNavigationImpl();
    }

    public class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> mStack = new List<PopupPage>();

        public PopupNavigationImpl()
        {
            PopupStack = mStack.AsReadOnly();
        }

        public event EventHandler<PopupNavigationEventArgs> Pushing;
        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack { get; }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (mStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

            // Returns a completed task: with no screen, the events and SendAppearing all run
            // before it returns, where the plugin's push waits for the platform to show the page
            // and play its animation.
            animate = animate && page.IsAnimationEnabled;
            Pushing?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            mStack.Add(page);
            // Shown above the app: the app's resources reach it as they reach its pages.
            page.Parent = Application.Current;
            page.SendAppearing();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = mStack.LastOrDefault();
            if (page == null)
                throw new IndexOutOfRangeException("No Page in PopupStack");

            return RemovePageAsync(page, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (mStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");

            foreach (var page in mStack.ToList())
                await RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (!mStack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");

            // Likewise finishes at once, with no closing animation to await before Popped.
            animate = animate && page.IsAnimationEnabled;
            Popping?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            mStack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }
    }
}
