namespace FENLEDEX.Common.NavigationService
{
    /// <summary>
    /// 画面（Page/Popup）であることを示すマーカー。RegisterViewModels はこれを実装する型を探す
    /// </summary>
    public interface INavigationView
    {
    }
}
