// Stand-in for Syncfusion.SfBusyIndicator.XForms: an activity indicator that shows and runs while
// IsBusy is set (and EnableAnimation is on), and lets taps through while idle.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        Ball,
        Gear,
        SingleCircle
    }

    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Update());

        public static readonly BindableProperty EnableAnimationProperty =
            BindableProperty.Create(nameof(EnableAnimation), typeof(bool), typeof(SfBusyIndicator), true, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).Update());

        /// <summary>
        /// In this stub AnimationType is only stored, and the view is always a plain Forms
        /// ActivityIndicator. Syncfusion's busy indicator draws the chosen animation, such as Ball,
        /// Gear or SingleCircle.
        /// </summary>
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(AnimationTypes), typeof(SfBusyIndicator), AnimationTypes.Ball);

        /// <summary>
        /// In this stub Duration is only stored and never changes the indicator's speed. In
        /// Syncfusion's busy indicator it sets how fast the animation runs.
        /// </summary>
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(double), typeof(SfBusyIndicator), 0.5d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), Color.Default, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).mIndicator.Color = (Color)n);

        public static readonly BindableProperty ViewBoxWidthProperty =
            BindableProperty.Create(nameof(ViewBoxWidth), typeof(int), typeof(SfBusyIndicator), 0, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).mIndicator.WidthRequest = (int)n);

        public static readonly BindableProperty ViewBoxHeightProperty =
            BindableProperty.Create(nameof(ViewBoxHeight), typeof(int), typeof(SfBusyIndicator), 0, propertyChanged: (b, o, n) => ((SfBusyIndicator)b).mIndicator.HeightRequest = (int)n);

        private readonly ActivityIndicator mIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public SfBusyIndicator()
        {
            Content = mIndicator;
            Update();
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public bool EnableAnimation
        {
            get => (bool)GetValue(EnableAnimationProperty);
            set => SetValue(EnableAnimationProperty, value);
        }

        public AnimationTypes AnimationType
        {
            get => (AnimationTypes)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        /// <summary>Seconds per animation cycle.</summary>
        public double Duration
        {
            get => (double)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public int ViewBoxWidth
        {
            get => (int)GetValue(ViewBoxWidthProperty);
            set => SetValue(ViewBoxWidthProperty, value);
        }

        public int ViewBoxHeight
        {
            get => (int)GetValue(ViewBoxHeightProperty);
            set => SetValue(ViewBoxHeightProperty, value);
        }

        private void Update()
        {
            mIndicator.IsVisible = IsBusy;
            mIndicator.IsRunning = IsBusy && EnableAnimation;
            InputTransparent = !IsBusy;
        }
    }
}
