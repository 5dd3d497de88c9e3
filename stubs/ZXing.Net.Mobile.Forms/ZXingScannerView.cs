// Stand-in for ZXing.Net.Mobile.Forms (camera barcode scanner view; not served by any registry here).
// The host has no camera: it hands a typed code to DeliverScan, which, while the view is scanning and
// analysing, raises ScanResultCommand with a ZXing.Result of that text, as a
// camera scan would.
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty HasTorchProperty =
            BindableProperty.Create(nameof(HasTorch), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView), default(ICommand));

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>The host has no camera light.</summary>
        public bool HasTorch => (bool)GetValue(HasTorchProperty);

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>A scan typed on the host; returns whether the view took it (it must be scanning and analysing).</summary>
        public bool DeliverScan(string text)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;
            var format = Options.PossibleFormats.Count > 0 ? Options.PossibleFormats[0] : BarcodeFormat.QR_CODE;
            RaiseScanResult(new Result(text, System.Text.Encoding.UTF8.GetBytes(text), new ResultPoint[0], format));
            return true;
        }

        public void RaiseScanResult(Result result)
        {
            if (ScanResultCommand?.CanExecute(result) == true)
                ScanResultCommand.Execute(result);
        }
    }
}
