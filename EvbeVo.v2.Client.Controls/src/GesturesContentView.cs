using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// One gesture a GesturesContentView listens for.
    /// </summary>
    public class GestureInterest
    {
        public GestureType GestureType { get; set; }
    }

    public class GestureCollection : ObservableCollection<GestureInterest>
    {
    }

    /// <summary>
    /// Content view that raises GestureRecognized for the gestures named in Interests. Taps and
    /// swipes come from the Forms recognizers; Hold has none and is only raised by a platform
    /// renderer.
    /// </summary>
    public class GesturesContentView : ContentView
    {
        private GestureCollection mInterests;

        public event EventHandler<GestureResult> GestureRecognized;

        /// <summary>
        /// When true the gestures of the child views are not reported through this view.
        /// </summary>
        public bool ExcludeChildren { get; set; }

        public GestureCollection Interests
        {
            get => mInterests;
            set
            {
                if (mInterests != null)
                    mInterests.CollectionChanged -= OnInterestsChanged;
                mInterests = value;
                if (mInterests != null)
                    mInterests.CollectionChanged += OnInterestsChanged;
                UpdateRecognizers();
            }
        }

        private void OnInterestsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateRecognizers();
        }

        /// <summary>
        /// One Forms recognizer per interest; each reports its own gesture type. A tap is reported
        /// whatever the interests name (the characteristic cells list only their swipes, and their
        /// view model steps on with the tap).
        /// </summary>
        private void UpdateRecognizers()
        {
            GestureRecognizers.Clear();
            var always = new TapGestureRecognizer();
            always.Tapped += (s, e) => OnGestureRecognized(GestureType.Tap);
            GestureRecognizers.Add(always);
            if (mInterests == null)
                return;

            foreach (var interest in mInterests.Where(i => i.GestureType != GestureType.Tap))
            {
                var gestureType = interest.GestureType;
                switch (gestureType)
                {
                    case GestureType.Tap:
                        var tap = new TapGestureRecognizer();
                        tap.Tapped += (s, e) => OnGestureRecognized(gestureType);
                        GestureRecognizers.Add(tap);
                        break;
                    case GestureType.SwipeLeft:
                    case GestureType.SwipeRight:
                        var swipe = new SwipeGestureRecognizer
                        {
                            Direction = gestureType == GestureType.SwipeLeft ? SwipeDirection.Left : SwipeDirection.Right
                        };
                        swipe.Swiped += (s, e) => OnGestureRecognized(gestureType);
                        GestureRecognizers.Add(swipe);
                        break;
                }
            }
        }

        public void OnGestureRecognized(GestureType gestureType)
        {
            GestureRecognized?.Invoke(this, new GestureResult { GestureType = gestureType });
        }
    }
}
