namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// 写真抽出ViewModelへ写真調整画像を反映するためのデリゲート
    /// </summary>
    internal delegate void ReflectPhotoAdjustDelegate(PhotoAdjustResultArgs args);
}
