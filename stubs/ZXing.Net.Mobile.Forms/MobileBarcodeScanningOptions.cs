// Stand-in for ZXing.Net.Mobile (namespace ZXing.Mobile; not served by any registry here): the
// scanning options. The first possible format is the format a typed scan is reported in.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
