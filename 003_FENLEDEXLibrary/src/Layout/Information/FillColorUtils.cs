using System.Drawing;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    ///  塗りつぶし色のユーティリティクラス
    /// </summary>
    public static class FillColorUtils
    {
        /// <summary>
        /// 色抜きで使う色
        /// </summary>
        public static Color DotColor { get { return Color.Gray; } }
    }
}
