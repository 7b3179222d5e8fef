using System.Collections.Generic;
using FENLEDEX.iOS.Models.Photo;
using System.Threading;
using FENLEDEX.Models.VoiceInteraction;

namespace FENLEDEX.Models.Photo
{
    /// <summary>
    /// 端末写真アクセシングプロバイダーインターフェース
    /// </summary>
    public interface ILocalPhotoProvider
    {
        /// <summary>
        /// ロケーションのリストを取得する
        /// </summary>
        /// <returns>ロケーション</returns>
        IEnumerable<PhotoLocation> EnumLocalLocations();

        /// <summary>
        /// アルバム一覧を取得する
        /// </summary>
        IEnumerable<PhotoLocation> EnumAlbums(CancellationToken? cancelToken = null);

        /// <summary>
        /// 指定されたソースから端末の写真一覧を取得する
        /// </summary>
        /// <param name="targetSource">ロケーションID</param>
        /// <returns>端末写真一覧</returns>
        IEnumerable<IPhoto> Query(string targetSource, CancellationToken? cancelToken = null);

        /// <summary>
        /// VoiceInteractionで指定された条件で端末の写真一覧を取得する
        /// </summary>
        /// <param name="viParameters">抽出条件</param>
        /// <returns>端末写真一覧</returns>
        IEnumerable<IPhoto> QueryOfVoiceInteraction(IVoiceInteractionParameters viParameters, CancellationToken cancelToken);
    }
}
