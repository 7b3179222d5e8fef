namespace FENLEDEX.ViewModels
{
    /// <summary>
    /// ページのライフサイクルをハンドリングする共通定義
    /// </summary>
    public interface ILifeCylceViewModel
    {
        /// <summary>
        /// Pageの OnAppearingに対応
        /// ViewModelのON状態を有効にする
        /// </summary>
        void OnAppearing();

        /// <summary>
        /// Pageの OnDisappearingに対応
        /// ViewModelのON状態を無効にする
        /// </summary>
        void OnDisappearing();


        /// <summary>
        /// スリープへ遷移する時に実行される処理
        /// </summary>
        void OnSleep();


        /// <summary>
        /// アプリが復帰したときに実行される処理
        /// </summary>
        void OnResume();


        /// <summary>
        /// デバイスの向きに変更があった場合の処理
        /// </summary>
        /// <param name="newOrientation">変更後の向き</param>
        void OnOrientationChange(DeviceOrientation newOrientation);


        /// <summary>
        /// 画面の自動回転は有効か
        /// </summary>
        /// <returns>結果</returns>
        bool OnShouldAutorotate();


        /// <summary>
        /// ハードウェアのバックキーが押下された時の処理
        /// </summary>
        /// <returns>Android戻る可否</returns>
        bool? OnBackButtonPressed();


        /// <summary>
        /// このViewModelをセットしたViewがNavigationPageで構築されている前提の戻り処理
        /// </summary>
        void OnBack(object param = null, bool animated = true);
    }
}
