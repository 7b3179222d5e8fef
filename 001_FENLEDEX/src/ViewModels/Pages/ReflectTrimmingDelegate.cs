namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// トリミング結果を反映するためのデリゲート
    /// </summary>
    internal delegate void ReflectTrimmingDelegate(TrimmingResultArgs args);
}
