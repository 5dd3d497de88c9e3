/*
 * Turns codes pushed through BroadcastScan into a shared, throttled stream delivered on the
 * captured synchronization context, and reports whether the device has a supported built-in
 * scanner. Each push is stamped with the current time, but ScanObservable subscribers receive only
 * the code. Any exception in the constructor is logged, and members set before the failure keep
 * their values.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading;

namespace EvbeVo.v2.Client.BusinessLogic.Implementations
{
    public class Scanner : IScanner
    {
        private readonly bool _sdkScannerSupported;
        private Subject<(DateTime, string)> _scanObservable { get; set; }

        public Scanner()
        {
            try
            {
                KeyPressObservable = new Subject<string>();

                _scanObservable = new Subject<(DateTime, string)>();
                var mainTheadScheduler = SynchronizationContext.Current;
                Device.BeginInvokeOnMainThread(() =>
                {
                    mainTheadScheduler = SynchronizationContext.Current;
                });

                // A source error is logged and replaced by one null code, after which the stream
                // ends. The timestamp is part of the compared tuple, so repeats of the same code
                // still pass DistinctUntilChanged. Throttle emits a value only after 200 ms with
                // no newer one, so two scans 50 ms apart yield only the second. Publish with
                // AutoConnect shares one upstream subscription, started by the first subscriber.
                ScanObservable = _scanObservable.SubscribeOn(NewThreadScheduler.Default)
                                                .ObserveOn(mainTheadScheduler)
                                                .Catch((Exception c) =>
                                                {
                                                    IoC.Get<IAPKLogger>().WriteError(c);
                                                    return Observable.Return(((DateTime, string))(DateTime.Now, null));
                                                })
                                                .Synchronize()
                                                .DistinctUntilChanged()
                                                .Throttle(TimeSpan.FromMilliseconds(200))
                                                .ObserveOn(mainTheadScheduler)
                                                .Select((c) => c.Item2)
                                                .Publish()
                                                .AutoConnect();

                var manufacturer = DeviceInfo.Manufacturer.ToUpper();
                var model = DeviceInfo.Model;

                // Models are compared case-sensitively; only the manufacturer is upper-cased.
                // Every model of the second manufacturer counts as supported.
                if ((model == "PM80" || model == "PM85" || model == "PM86" || model == "PM90") && manufacturer == "POINTMOBILE")
                {
                    _sdkScannerSupported = true;
                }
                else if(manufacturer == "ZEBRA TECHNOLOGIES")
                {
                    _sdkScannerSupported = true;
                }
                else
                {
                    _sdkScannerSupported = false;
                }

            }
            catch (Exception ex)
            {
                IoC.Get<IAPKLogger>().WriteError(ex);
            }
        }

        public IObservable<string> ScanObservable { get; private set; }

        public void BroadcastScan(string code)
        {
            // The null check skips the push when the subject was never created.
            _scanObservable?.OnNext((DateTime.Now, code));
        }

        public Subject<string> KeyPressObservable { get; private set; }

        public bool OverrideScanner { get; set; }

        public bool SdkScannerSupported
        {
            get
            {
                // The override reports support as true whatever the device check found.
                if (OverrideScanner) return true;
                return _sdkScannerSupported;
            }
        }
    }
}
