/*
 * A behavior base that remembers the object it is attached to and keeps its own BindingContext
 * equal to that object's, so bindings declared on the behavior resolve against the host's context.
 * Attaching stores the host, copies its context if one is already set, then subscribes to
 * BindingContextChanged so later context changes are copied too; detaching removes that
 * subscription.
 */
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        T associatedObject;
        public T AssociatedObject
        {
            get { return associatedObject; }
            private set
            {
                // Setting the same object again returns early, so no change notification is
                // raised.
                if (object.Equals(associatedObject, value))
                {
                    return;
                }
                associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            AssociatedObject = visualElement;
            if (visualElement.BindingContext != null)
            {
                // A null context is not copied, so the behavior keeps whatever context it had
                // until the host raises BindingContextChanged.
                BindingContext = visualElement.BindingContext;
            }

            visualElement.BindingContextChanged += OnBindingContextChanged;

        }

        /// <summary>
        /// Adapts the event signature to the protected override below, which does the actual
        /// copying of the host's context.
        /// </summary>
        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reads the context from AssociatedObject rather than the event sender, so this relies
            // on OnAttachedTo having stored the host first.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
