// Stand-in for Caliburn.Micro.Xamarin.Forms.ViewModelBinder: joins a view model to its view.
using System;
using System.Threading;
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class ViewModelBinder
    {
        /// <summary>
        /// The view model becomes the view's BindingContext and learns its view. Activation is the
        /// navigation's part (the app's navigation adapters activate and deactivate the pages they
        /// push and pop), not the binder's.
        /// </summary>
        public static void Bind(object viewModel, BindableObject view, object context = null)
        {
            if (view == null)
                return;

            if (viewModel is IViewAware viewAware)
                viewAware.AttachView(view, context);

            view.BindingContext = viewModel;
        }
    }
}
