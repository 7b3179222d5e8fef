// Placeholder for the namespace ZXing.Net.Mobile (ZXing.Net.Mobile package). The app imports it but uses
// none of its types, so this only makes the namespace exist.
namespace ZXing.Net.Mobile
{
    internal static class NetMobileNamespace
    {
    }
}
