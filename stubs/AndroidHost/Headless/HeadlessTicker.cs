// Stand-in for the Android animation ticker: there is no screen to animate, so the system
// reports animations off and Forms finishes each animation at once.
using Xamarin.Forms.Internals;

namespace AndroidHost.Headless
{
    public class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }
}
