/*
 * A reusable base for behaviors that records the element it is attached to and keeps its own
 * BindingContext equal to that element's, so bindable properties on derived behaviors resolve
 * against the same view model as the element. Attaching copies any existing context and subscribes
 * to BindingContextChanged; detaching unsubscribes and clears AssociatedObject.
 */
using System;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        private T associatedObject;

        public T AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value))
                    return;

                associatedObject = value;
                OnPropertyChanged(nameof(AssociatedObject));
            }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            // Clearing to null lets derived classes tell an attached instance from a detached one,
            // as the filter behaviour's change callbacks do.
            AssociatedObject = default(T);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
