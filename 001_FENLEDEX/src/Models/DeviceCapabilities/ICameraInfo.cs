/*
 * Platform check, per device model name, for using the ultra-wide camera to read QR codes.
 */
namespace FENLEDEX.Models.DeviceCapabilities
{
    public interface ICameraInfo
    {
        bool UseUltraWideCameraToQRCode(string modelName);

    }
}
