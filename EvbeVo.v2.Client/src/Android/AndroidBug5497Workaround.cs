/*
 * Keeps the window's first content child sized to the visible part of the window, so content
 * shrinks above the soft keyboard and grows back when the keyboard hides. getInstance creates one
 * shared instance, whose constructor captures the child's FrameLayout params and subscribes to
 * global layout events. Each layout pass measures the visible frame and, only when that height
 * changed, rewrites the child's height and requests layout. RemoveListener unsubscribes and clears
 * the shared instance.
 */
namespace EvbeVo.v2.Client.Android
{
    using global::Android.Graphics;
    using global::Android.Views;
    using global::Android.Widget;
    using global::Android.App;
    using System;

    /// <summary>
    /// Forces content to resize when:
    /// -soft keyboard shows / hides
    /// -screen orientation changes
    /// -window dragged between different sized displays
    /// -etc
    /// <para/>
    /// Attach to root layout.
    /// <para/>
    /// Obtain it with getInstance(activity) once the activity's content view is set.
    /// </summary>
    public class AndroidBug5497Workaround
    {
        // For more information, see https://issuetracker.google.com/issues/36911528
        private static AndroidBug5497Workaround mInstance;
        /// <summary>
        /// First child of the window's DecorView; its layout params are the ones rewritten.
        /// </summary>
        private readonly View mChildOfContent;
        public static bool Disable { get; set; } = false;
        /// <summary>
        /// Visible height seen on the last completed pass; it starts at 0, so the first non-zero
        /// measurement is always handled.
        /// </summary>
        private int usableHeightPrevious;
        private readonly FrameLayout.LayoutParams frameLayoutParams;
        /// <summary>
        /// Set while a pass runs, so layout events raised during that pass return at once instead
        /// of re-entering.
        /// </summary>
        private bool _mutexLock;
        private static readonly object syncLock = new object();

        /// <summary>
        /// Returns the cached instance when one exists, even if a different activity is passed;
        /// only after RemoveListener clears it does a call build one for the new activity.
        /// </summary>
        public static AndroidBug5497Workaround getInstance(Activity activity)
        {
            if (mInstance != null)
            {
                return mInstance;
            }

            lock (syncLock)
            {
                mInstance = new AndroidBug5497Workaround(activity);
            }

            return mInstance;
        }

        private AndroidBug5497Workaround(Activity activity)
        {
            // Throws InvalidCastException unless the DecorView is a FrameLayout and its first
            // child carries FrameLayout.LayoutParams.
            FrameLayout content = (FrameLayout)activity.Window.DecorView;
            mChildOfContent = content.GetChildAt(0);
            frameLayoutParams = (FrameLayout.LayoutParams)mChildOfContent.LayoutParameters;
            content.ViewTreeObserver.GlobalLayout += possiblyResizeChildOfContent;
            
        }

        public void AddListener()
        {
            mChildOfContent.ViewTreeObserver.GlobalLayout += possiblyResizeChildOfContent;
        }

        public void RemoveListener()
        {
            mChildOfContent.ViewTreeObserver.GlobalLayout -= possiblyResizeChildOfContent;
            // Also detaches from the root view's observer, which is where the constructor
            // subscribed through the DecorView.
            mChildOfContent.RootView.ViewTreeObserver.GlobalLayout -= possiblyResizeChildOfContent;
            lock (syncLock)
            {
                if (mInstance == this)
                {
                    mInstance = null;
                }
            }
        }

        private void possiblyResizeChildOfContent(object sender, EventArgs args)
        {
            if (Disable || _mutexLock)
            {
                return;
            }

            try
            {
                _mutexLock = true;
                int usableHeightNow = ComputeUsableHeight();
                if (usableHeightNow == usableHeightPrevious)
                {
                    return;
                }

                int rootViewHeight = mChildOfContent.RootView.Height;

                // Not taking into account splitkeyboards on tablets
                int heightDifference = rootViewHeight - usableHeightNow;
                int oldFramelayoutHeight = frameLayoutParams.Height;
                // Example: a root of 2000 px and a visible height of 1100 px give a difference of
                // 900, which is above 2000 / 4 = 500, so the height becomes 1100. A visible height
                // of 1900 gives a difference of 100, so the height goes back to 2000.
                if (heightDifference > (rootViewHeight / 4))
                {
                    // Keyboard is visible
                    frameLayoutParams.Height = rootViewHeight - heightDifference;
                }
                else
                {
                    // Keyboard is hidden
                    frameLayoutParams.Height = rootViewHeight;
                }

                if (oldFramelayoutHeight != frameLayoutParams.Height)
                {
                    mChildOfContent.RequestLayout();
                }

                // Updated only after a full pass; while Disable is set the handler returns before
                // this point, so the change is picked up once Disable is cleared.
                usableHeightPrevious = usableHeightNow;
            }
            finally
            {
                _mutexLock = false;
            }
        }

        private int ComputeUsableHeight()
        {
            // Rect wraps a Java object, so it is disposed right after it is read.
            using (Rect r = new Rect())
            {
                mChildOfContent.GetWindowVisibleDisplayFrame(r);
                return r.Bottom - r.Top;
            }
        }
    }
}
