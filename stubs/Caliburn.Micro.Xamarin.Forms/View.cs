// Stand-in for Caliburn.Micro.Xamarin.Forms.View: the attached property View.Model, which shows
// the located and bound view of a view model inside the element that carries it.
using Xamarin.Forms;

namespace Caliburn.Micro.Xamarin.Forms
{
    public static class View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.CreateAttached("Model", typeof(object), typeof(View), null, propertyChanged: OnModelChanged);

        public static object GetModel(BindableObject bindable) => bindable.GetValue(ModelProperty);

        public static void SetModel(BindableObject bindable, object value) => bindable.SetValue(ModelProperty, value);

        static void OnModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            global::Xamarin.Forms.View content = null;
            if (newValue != null)
            {
                // Unlike Caliburn.Micro's LocateForModel, this never reuses a view the model
                // already holds.
                var view = ViewLocator.LocateForModelType(newValue.GetType(), bindable, null);
                ViewModelBinder.Bind(newValue, view, null);
                content = view as global::Xamarin.Forms.View
                    ?? new Label { Text = $"{view.GetType()} cannot be shown inside {bindable.GetType()}." };
            }

            if (bindable is ContentView contentView)
                contentView.Content = content;
            else if (bindable is ContentPage contentPage)
                contentPage.Content = content;
        }
    }
}
