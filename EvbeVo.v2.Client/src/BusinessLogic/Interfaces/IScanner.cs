/*
 * Exposes key presses as a Subject that callers can both subscribe to and push values into, and
 * scans as a read-only observable.
 */
using System;
using System.Reactive.Subjects;

namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    public interface IScanner
    {
        Subject<string> KeyPressObservable { get; }
        IObservable<string> ScanObservable { get; }
        void BroadcastScan(string code);
        bool SdkScannerSupported { get; }
        bool OverrideScanner { get; set; }
    }
}
