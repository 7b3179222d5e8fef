namespace FENLEDEX.Models.Network
{
    /// <summary>
    /// 暗号化方式
    /// </summary>
    public enum SecurityType
    {
        /// <summary>
        /// WPA2
        /// </summary>
        WPA2 = 0,

        /// <summary>
        /// WPA3
        /// </summary>
        WPA3 = 1,

        SecurityNone = 2,

        // Other spellings used by the platform code
        Wpa2Personal = WPA2,
        Wpa3Personal = WPA3,
    }
}
