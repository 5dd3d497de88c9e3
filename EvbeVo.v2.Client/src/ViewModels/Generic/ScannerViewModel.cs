/*
 * Turns barcode scans into a stream of result strings and manages a torch flag for the scanner
 * view. ScanCommand hands each ZXing Result to OnScanResult, which stores its text in
 * LastScanResult. That property's change notification drives ScanObservable, which is built in
 * OnActivateAsync and set back to null in OnDeactivateAsync. ToggleTorchCommand flips IsTorchOn.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Localization;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace EvbeVo.v2.Client.ViewModels.Generic
{
    public class ScannerViewModel : CYSANOScreen
    {
        /// <summary>
        /// Null before the first activation and after each deactivation.
        /// </summary>
        private IObservable<string> _scanObservable;
        private string _lastScanResult;
        private bool _isEnabled = false;
        private bool _isTorchOn = false;

        public IObservable<string> ScanObservable
        {
            get => _scanObservable;
            set
            {
                if (Equals(_scanObservable, value)) return;
                _scanObservable = value;
                OnPropertyChanged(nameof(ScanObservable));
            }
        }

        public string LastScanResult
        {
            get => _lastScanResult;
            set
            {
                if (string.Equals(_lastScanResult, value)) return;
                _lastScanResult = value;
                OnPropertyChanged(nameof(LastScanResult));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) { return; }
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsTorchOn
        {
            get => _isTorchOn;
            set
            {
                if (_isTorchOn == value) { return; }
                _isTorchOn = value;
                // Also raises a change for ToggleTorchCommand, so bindings re-read it whenever the
                // torch flag flips.
                OnPropertyChanged(nameof(ToggleTorchCommand));
                OnPropertyChanged(nameof(IsTorchOn));
            }
        }

        /// <summary>
        /// The command parameter is cast to a ZXing Result, so a parameter of any other type throws
        /// when the command executes; each read creates a new Command.
        /// </summary>
        public Command ScanCommand => new Command(async result => await OnScanResult((Result)result));

        public Command ToggleTorchCommand => new Command(ToggleTorch);

        /// <summary>
        /// Each read creates a new ZXingScannerView just to query HasTorch.
        /// </summary>
        public bool ShowFlashButton => new ZXingScannerView().HasTorch;

        public override string Title => AppResources.ScannerViewModel__Scanner;

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Raises ScanObservable's change notification before the base deactivation runs.
            ScanObservable = null;
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Each subscriber attaches its own PropertyChanged handler when it subscribes and
            // detaches it on dispose. Only LastScanResult changes pass, mapped to the value at
            // that moment, so scanning A, A, B yields A, A, B.
            ScanObservable = Observable
                .FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(
                    c => PropertyChanged += c, c => PropertyChanged -= c)
                .Where(c => c.EventArgs?.PropertyName == nameof(LastScanResult))
                .Select(_ => LastScanResult);

            return base.OnActivateAsync(cancellationToken);
        }

        public Task<bool> OnScanResult(Result res)
        {
            // Compared before the assignment, since afterwards the two would always be equal.
            var isRepeat = string.Equals(LastScanResult, res.Text);
            LastScanResult = res.Text;
            // Raises the change for a repeated identical scan so it still reaches the
            // stream, since the setter skips equal values.
            if (isRepeat) NotifyOfPropertyChange(nameof(LastScanResult));
            // Always completes synchronously with true.
            return Task.FromResult(true);
        }

        public void ToggleTorch()
        {
            IsTorchOn = !IsTorchOn;
        }
    }
}
