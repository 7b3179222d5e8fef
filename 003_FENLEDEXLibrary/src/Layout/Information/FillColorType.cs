/*
 * Selects the fill color template; None is 0, so an unset field means no template.
 */
namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// 塗りつぶしの色に利用するテンプレート
    /// </summary>
    public enum FillColorType
    {
        None,
        /// <summary>画像の区切り線色を利用する[Lattice]</summary>
        Border,
        /// <summary>透明フィルター色を利用する[Filter]</summary>
        Dot,
    }
}
