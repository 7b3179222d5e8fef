/*
 * Holds the SSID and key for one Wi-Fi connection attempt, with WaitTime set to 1000 ms by
 * default.
 */
namespace FENLEDEX.Android.Models.Network
{
    public class CCWifiConnectToData
    {
        public string Ssid { get; set; }
        public string Key { get; set; }
        public int WaitTime { get; set; }

        public CCWifiConnectToData(string ssid, string key)
        {
            Ssid = ssid;
            Key = key;
            WaitTime = 1 * 1000;
        }
    }
}
