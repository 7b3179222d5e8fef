using FENLEDEX.Models.DeviceCapabilities;

namespace FENLEDEX.Android.Models.DeviceCapabilities {
    public class CameraInfo : ICameraInfo {
        /// <summary>
        /// Always false on this platform, whatever the model name.
        /// </summary>
        public bool UseUltraWideCameraToQRCode(string modelName) {
            return false;
        }
    }
}
