/*
 * Result codes that IWifiConfig.ConnectToWifiAsync returns after it tries to join the printer's
 * Wi-Fi.
 */
namespace FENLEDEX.Models.Network
{
    /// <summary>
    /// ConnectToWifiの状態
    /// </summary>
    public enum ConnectToWifiResultType
    {
        Success = 0,
        Faild = 1,
        Canceled = 2,
        LocalNetworkDenied = 3,
        CanNotConnectToPrinter = 4,
    }
}
