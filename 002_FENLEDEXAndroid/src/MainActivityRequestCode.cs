namespace FENLEDEX.Android
{
    /// <summary>
    /// MainActivity.OnActivityResult で振り分ける要求コード
    /// </summary>
    public enum MainActivityRequestCode
    {
        PERMISSIONS_CAMERA = 10,
        PERMISSIONS_PHOTOS = 11,
        // WifiConfig opens the Wi-Fi panel with this code.
        Panel_Wifi = Models.Network.WifiConfig.RequestCodeWifiSettingPanel,
    }
}
