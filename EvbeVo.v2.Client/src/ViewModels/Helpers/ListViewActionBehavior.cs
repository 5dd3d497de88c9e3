/*
 * Turns a ListView's ItemTapped event into a command call and passes the tapped item as the
 * command parameter. The handler is hooked before the base attach runs and unhooked on detach.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public class ListViewActionBehavior : BehaviorBase<ListView>
    {
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ListViewActionBehavior), null, BindingMode.OneWay);

        public Command<object> TapCommand
        {
            get => GetValue(TapCommandProperty) as Command<object>;
            set
            {
                if (Equals(GetValue(TapCommandProperty), value))
                    return;

                SetValue(TapCommandProperty, value);
                OnPropertyChanged(nameof(TapCommand));
            }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            // Removing before adding keeps a repeated attach to the same list from subscribing the
            // handler twice.
            bindable.ItemTapped -= Bindable_ItemTapped;
            bindable.ItemTapped += Bindable_ItemTapped;
            base.OnAttachedTo(bindable);
        }

        /// <summary>
        /// The handler reads the raw bound value as ICommand, not through the TapCommand getter, so
        /// any bound ICommand runs; with none bound a tap does nothing.
        /// </summary>
        private void Bindable_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (GetValue(TapCommandProperty) as ICommand)?.Execute(e.Item);
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemTapped -= Bindable_ItemTapped;
            base.OnDetachingFrom(bindable);
        }
    }
}
