using FENLEDEX.Models.Layout.DecorationItem.Base;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// デコレーション項目のレイヤー
    /// </summary>
    public interface ILayerModel
    {
        /// <summary>
        /// 階層レベル
        /// </summary>
        int LayerLevel { get; }

        /// <summary>
        /// データの更新処理
        /// </summary>
        void UpdateDataSource();

        /// <summary>
        /// 別のレイヤーに変更する際に、古いレイヤーのCanvasを削除する
        /// </summary>
        bool DeleteOldLayer { get; }

    }
}
