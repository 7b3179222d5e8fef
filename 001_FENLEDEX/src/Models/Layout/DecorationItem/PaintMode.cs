namespace FENLEDEX.Models.Layout.DecorationItem
{
    /// <summary>
    /// Writingのペイントモード
    /// </summary>
    public enum PaintMode
    {
        /// <summary>
        /// None (0) is also an unset field's value, meaning the pen menu is closed.
        /// </summary>
        None = 0,         //ペンメニューを閉じている場合
        NomalPen = 1,     //ノーマルペン
        BurredPen = 2,    //ぼかしペン
        EraserPen = 3,    //消しゴム
    }
}
