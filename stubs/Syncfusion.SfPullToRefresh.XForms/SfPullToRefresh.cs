// Stand-in for Syncfusion.SfPullToRefresh.XForms: holds the pullable content; a pull (StartRefreshing,
// which the host's pull gesture calls) sets IsRefreshing and raises Refreshing. The owner ends it by
// setting IsRefreshing back to false.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType
    {
        SlideOnTop,
        Push
    }

    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty =
            BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null, propertyChanged: OnPullableContentChanged);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPullToRefresh)b).mIndicator.IsRunning = (bool)n);

        public static readonly BindableProperty ProgressStrokeWidthProperty =
            BindableProperty.Create(nameof(ProgressStrokeWidth), typeof(double), typeof(SfPullToRefresh), 3d);

        /// <summary>
        /// Stored but never read in this stub; in the Syncfusion control it sets the thickness of
        /// the progress circle's stroke.
        /// </summary>
        public static readonly BindableProperty PullingThresholdProperty =
            BindableProperty.Create(nameof(PullingThreshold), typeof(double), typeof(SfPullToRefresh), 200d);

        /// <summary>
        /// Stored but never read, since this stub detects no pull itself; the Syncfusion control
        /// starts a refresh once the content is pulled this far.
        /// </summary>
        public static readonly BindableProperty RefreshContentHeightProperty =
            BindableProperty.Create(nameof(RefreshContentHeight), typeof(double), typeof(SfPullToRefresh), 48d, propertyChanged: (b, o, n) => ((SfPullToRefresh)b).mIndicator.HeightRequest = (double)n);

        public static readonly BindableProperty RefreshContentWidthProperty =
            BindableProperty.Create(nameof(RefreshContentWidth), typeof(double), typeof(SfPullToRefresh), 48d, propertyChanged: (b, o, n) => ((SfPullToRefresh)b).mIndicator.WidthRequest = (double)n);

        /// <summary>
        /// Stored but never read here; in the Syncfusion control it chooses whether the progress
        /// view slides over the content or pushes the content down.
        /// </summary>
        public static readonly BindableProperty TransitionModeProperty =
            BindableProperty.Create(nameof(TransitionMode), typeof(TransitionType), typeof(SfPullToRefresh), TransitionType.SlideOnTop);

        private readonly ActivityIndicator mIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
        private readonly StackLayout mLayout = new StackLayout { Spacing = 0 };

        public SfPullToRefresh()
        {
            mIndicator.SetBinding(IsVisibleProperty, new Binding(nameof(ActivityIndicator.IsRunning), source: mIndicator));
            mLayout.Children.Add(mIndicator);
            Content = mLayout;
        }

        private static void OnPullableContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pullToRefresh = (SfPullToRefresh)bindable;
            if (oldValue is View oldView)
                pullToRefresh.mLayout.Children.Remove(oldView);
            if (newValue is View newView)
                pullToRefresh.mLayout.Children.Add(newView);
        }

        public View PullableContent
        {
            get => (View)GetValue(PullableContentProperty);
            set => SetValue(PullableContentProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public double ProgressStrokeWidth
        {
            get => (double)GetValue(ProgressStrokeWidthProperty);
            set => SetValue(ProgressStrokeWidthProperty, value);
        }

        public double PullingThreshold
        {
            get => (double)GetValue(PullingThresholdProperty);
            set => SetValue(PullingThresholdProperty, value);
        }

        public double RefreshContentHeight
        {
            get => (double)GetValue(RefreshContentHeightProperty);
            set => SetValue(RefreshContentHeightProperty, value);
        }

        public double RefreshContentWidth
        {
            get => (double)GetValue(RefreshContentWidthProperty);
            set => SetValue(RefreshContentWidthProperty, value);
        }

        public TransitionType TransitionMode
        {
            get => (TransitionType)GetValue(TransitionModeProperty);
            set => SetValue(TransitionModeProperty, value);
        }

        public event EventHandler<RefreshingEventArgs> Refreshing;

        /// <summary>The pull: starts a refresh unless one is running.</summary>
        public void StartRefreshing()
        {
            if (IsRefreshing)
                return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, new RefreshingEventArgs());
        }
    }

    public class RefreshingEventArgs : EventArgs
    {
    }
}
