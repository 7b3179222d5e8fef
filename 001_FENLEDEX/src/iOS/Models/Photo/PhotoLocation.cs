namespace FENLEDEX.iOS.Models.Photo {
    using FENLEDEX.Models.Photo;


    /// <summary>
    /// Describes where a photo came from; the constants are the source identifiers that Id or
    /// AlbumId may carry.
    /// </summary>
    public class PhotoLocation: ICloudPhoto {

        /// <summary>
        /// ローカル画像を表す定数
        /// </summary>
        public const string LocalId = "Local";

        /// <summary>
        /// Share Extension経由の画像
        /// </summary>
        public const string ShareId = "Share";

        /// <summary>
        /// ImageSelnevel
        /// </summary>
        public const string ImageSelnevelId = "0009";

        /// <summary>
        /// Instagram
        /// </summary>
        public const string InstagramId = "000n";

        /// <summary>
        /// GooglePhotos
        /// </summary>
        public const string GooglePhotosId = "000x";

        /// <summary>
        /// VoiceInteractionReceive
        /// </summary>
        public const string VoiceInteractionReceiveId = "VoiceInteractionReceive";

        #region ICloudPhoto member
        /// <summary>
        /// iOSの写真IDなど
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// iOSのアルバムIDなど
        /// </summary>
        public string AlbumId { get; set; }

        /// <summary>
        /// フォトアルバム名(Local,Share)
        /// </summary>
        public string DisplayTitle { get; set; }

        /// <summary>
        /// アプリアイコンなど
        /// </summary>
        public string IconSource { get; set; }

        /// <summary>
        /// ローカルの画像かどうか
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// 該当アルバムの全写真数
        /// </summary>
        public int SelectedCount { get; set; }
        #endregion
    }
}
