/*
 * Scrolls the attached ScrollView back to the top-left corner, without animation, whenever the
 * bindable Reset property changes to true. The property is two-way and nothing here sets it back
 * to false, so setting true again while it is already true raises no callback and does not scroll.
 */
using System;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    public class ResetScrollPositionBehavior : BindableBehavior<ScrollView>
    {
        public static readonly BindableProperty ResetProperty = BindableProperty.Create("Reset", typeof(bool),
            typeof(ResetScrollPositionBehavior), false, BindingMode.TwoWay, null, OnResetBehaviorChanged, null);

        public bool Reset
        {
            get { return (bool)GetValue(ResetProperty); }
            set
            {
                if (Reset == value) return;
                SetValue(ResetProperty, value);
                OnPropertyChanged();
            }
        }

        public static async void OnResetBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            ResetScrollPositionBehavior v = view as ResetScrollPositionBehavior;
            bool newBoolValue = (bool)newValue;
            // A change to false does nothing.
            if (!newBoolValue) return;

            // Skips the scroll when the callback's object is not this behavior or it is not
            // attached to a ScrollView yet.
            if (v?.AssociatedObject != null)
                await v?.AssociatedObject?.ScrollToAsync(0, 0, false);
        }
    }
}
