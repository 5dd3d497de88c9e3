// Stand-in for Caliburn.Micro.Xamarin.Forms.ViewModelBinder: joins a view model to its view.
using System;
using System.Threading;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class ViewModelBinder
    {
        static readonly BindableProperty ActivationHookedProperty =
            BindableProperty.CreateAttached("ActivationHooked", typeof(bool), typeof(ViewModelBinder), false);

        /// <summary>
        /// The view model becomes the view's BindingContext and learns its view; a page activates
        /// its view model when it appears and deactivates it when it disappears.
        /// </summary>
        public static void Bind(object viewModel, BindableObject view, object context = null)
        {
            if (view == null)
                return;

            if (viewModel is IViewAware viewAware)
                viewAware.AttachView(view, context);

            view.BindingContext = viewModel;

            if (view is Page page && !(bool)page.GetValue(ActivationHookedProperty))
            {
                page.SetValue(ActivationHookedProperty, true);
                // The handlers read the page's model when the event comes, so binding the page
                // again to another model needs no new handlers.
                page.Appearing += async (s, e) =>
                {
                    if (page.BindingContext is IActivate activate)
                        await activate.ActivateAsync(CancellationToken.None);
                };
                page.Disappearing += async (s, e) =>
                {
                    if (page.BindingContext is IDeactivate deactivate)
                        await deactivate.DeactivateAsync(false, CancellationToken.None);
                };
            }
        }
    }
}
