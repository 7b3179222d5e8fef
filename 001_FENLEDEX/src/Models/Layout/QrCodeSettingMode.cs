/*
 * QR code editing modes: four members, with None as the zero default.
 */
namespace FENLEDEX.Models.Layout
{
    public enum QrCodeSettingMode
    {
        None,
        QrCodeSetting,
        UrlInput,
        QrCodeSize,
    }
}
