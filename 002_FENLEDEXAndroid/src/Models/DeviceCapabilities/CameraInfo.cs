/*
 * Registers an ICameraInfo with the Xamarin.Forms DependencyService whose ultra-wide QR-code check
 * returns false for every model name.
 */
using FENLEDEX.Models.DeviceCapabilities;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.DeviceCapabilities.CameraInfo))]

namespace FENLEDEX.Android.Models.DeviceCapabilities {
    public class CameraInfo : ICameraInfo {
        public bool UseUltraWideCameraToQRCode(string modelName) {
            return false;
        }
    }
}
