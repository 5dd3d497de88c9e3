// Stand-in for the ReactiveUI.Events.XamEssentials package (not served): the Essentials static
// events as observables, in namespace Xamarin.Essentials as that package puts them.
using System;
using System.Reactive.Linq;

namespace Xamarin.Essentials
{
    public static class Events
    {
        public static IObservable<ConnectivityChangedEventArgs> ConnectivityConnectivityChanged =>
            Observable.FromEventPattern<ConnectivityChangedEventArgs>(
                h => Connectivity.ConnectivityChanged += h,
                h => Connectivity.ConnectivityChanged -= h).Select(x => x.EventArgs);
    }
}
