using FENLEDEX.Library.Common;
using System;
using System.Drawing;
using System.IO;
using System.Threading;

namespace FENLEDEX.Models.Photo
{
    /// <summary>
    /// 印刷対象画像のインターフェース
    /// </summary>
    public interface IPhoto : ICloudPhoto, IBaseImage, IEquatable<IPhoto>
    {
        /// <summary>
        /// 写真のロケーションID
        /// </summary>
        string LocationId { get; }

        /// <summary>
        /// 写真のアルバムID
        /// </summary>
        string AlbumId { get; }

        /// <summary>
        /// 写真の名前
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 写真のMIMEタイプ
        /// </summary>
        string MimeType { get; }

        /// <summary>
        /// 写真の日時
        /// </summary>
        DateTime? DateTime { get; }

        /// <summary>
        /// サムネイルURL
        /// </summary>
        string ThumbnailURL { get; }

        /// <summary>
        /// ダウンロード進捗率（ダウンロード未実施 0%、ダウンロード完了100%）
        /// </summary>
        double DownloadProgress { get; }

        /// <summary>
        /// スタート通知ード時アクション
        /// </summary>
        Action<IPhoto> DownloadStartAction { get; set; }

        /// <summary>
        /// 完了通知時アクション
        /// </summary>
        Action<IPhoto> DownloadCompleteAction { get; set; }

        /// <summary>
        /// プロパティを更新する
        /// </summary>
        void UpdateProperty(string id,
                            string path,
                            string width = null,
                            string height = null,
                            ExifOrientation orientation = default(ExifOrientation),
                            string locationId = null,
                            string albumId = null,
                            string name = null,
                            string mimeType = null,
                            DateTime? dateTime = null,
                            string thumbnailURL = null);

        /// <summary>
        /// 写真が存在しているか確認する
        /// </summary>
        /// <returns>指定されたVPath配下に写真が存在しているか確認する</returns>
        bool Exists();

        /// <summary>
        /// 写真のサムネイルのストリームを取得する
        /// </summary>
        /// <returns>写真のサムネイルのストリーム</returns>
        Stream LoadThumbnail(CancellationToken cancelToken);

        /// <summary>
        /// 選択した画像のパスからサイズ指定したサムネイルのストリームを取得する
        /// </summary>
        /// <param name="targetSize">サムネイルのサイズ</param>
        /// <returns>選択画像のサムネイルのストリーム</returns>
        Stream LoadThumbnailPreview(Size targetSize);
    }
}
