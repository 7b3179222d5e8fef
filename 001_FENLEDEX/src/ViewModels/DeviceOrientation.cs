namespace FENLEDEX.ViewModels
{
    /// <summary>
    /// 端末の向き
    /// </summary>
    public enum DeviceOrientation
    {
        /// <summary>
        /// デフォルト
        /// </summary>
        None = 0,

        /// <summary>
        /// 縦向き
        /// </summary>
        Portrait = 1,

        /// <summary>
        /// 横向き
        /// </summary>
        Landscape = 2,
    }
}
