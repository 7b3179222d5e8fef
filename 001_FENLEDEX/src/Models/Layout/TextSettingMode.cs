namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// Textの設定モード
    /// </summary>
    public enum TextSettingMode
    {
        /// <summary>
        /// None is the zero value, so an unset field means no text mode.
        /// </summary>
        None,               //どのモードでもない
        TextInput,          //テキスト入力モード
        FontFamily,         //フォント選択モード
        FontColor,          //フォント色選択モード
        FontStyle,          //フォントスタイル選択モード
        BackGroundColor,    //背景色選択モード

    }
}
