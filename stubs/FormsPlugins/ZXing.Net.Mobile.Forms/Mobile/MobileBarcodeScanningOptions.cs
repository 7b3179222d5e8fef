// Stand-in for ZXing.Mobile.MobileBarcodeScanningOptions (ZXing.Net.Mobile package): the options the app sets.
using System;
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>The formats looked for; empty means every format.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        /// <summary>
        /// Picks the camera resolution from those the camera offers. The stand-in takes pictures
        /// from files, so it has no camera resolutions to offer.
        /// </summary>
        public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
    }
}
