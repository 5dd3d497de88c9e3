using System.Linq;
using EvbeVo.v2.Client.Controls;
using SignaturePad.Forms;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Views
{
    /// <summary>
    /// Carries the strokes of a signature pad to the view model's Points and back: each finished
    /// stroke writes the pad's points, clearing the pad writes null, and points set by the view
    /// model (a stored signature) are shown on the pad.
    /// </summary>
    public class CaptureSignaturePointsBehavior : BindableBehavior<SignaturePadView>
    {
        public static readonly BindableProperty PointsProperty =
            BindableProperty.Create(nameof(Points), typeof(Point[]), typeof(CaptureSignaturePointsBehavior), null,
                BindingMode.TwoWay, propertyChanged: OnPointsChanged);

        public Point[] Points
        {
            get => (Point[])GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        protected override void OnAttachedTo(SignaturePadView visualElement)
        {
            base.OnAttachedTo(visualElement);
            visualElement.Points = Points;
            visualElement.StrokeCompleted += OnStrokeCompleted;
            visualElement.Cleared += OnCleared;
        }

        protected override void OnDetachingFrom(SignaturePadView view)
        {
            view.StrokeCompleted -= OnStrokeCompleted;
            view.Cleared -= OnCleared;
            base.OnDetachingFrom(view);
        }

        void OnStrokeCompleted(object sender, System.EventArgs e)
        {
            Points = AssociatedObject.Points.ToArray();
        }

        void OnCleared(object sender, System.EventArgs e)
        {
            Points = null;
        }

        static void OnPointsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (CaptureSignaturePointsBehavior)bindable;
            var pad = behavior.AssociatedObject;
            // Only a stored signature that differs from what the pad shows is drawn again.
            if (pad != null && newValue is Point[] points && !points.SequenceEqual(pad.Points))
            {
                pad.Points = points;
            }
        }
    }
}
