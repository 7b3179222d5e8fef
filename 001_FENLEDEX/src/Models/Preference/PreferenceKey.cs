namespace FENLEDEX.Models.Preference
{
    /// <summary>
    /// 各種のプリファレンスシーケンシャルキー定義用
    /// </summary>
    public static class PreferenceKey
    {
        /// <summary>
        /// 前回起動時のアプリバージョン
        /// </summary>
        public const string RecentLaunchVersion = "RecentLaunchVersion";

        /// <summary>
        /// 前回最後に表示したアプリノートのバージョン
        /// </summary>
        public const string RecentDisplayEulaVersion = "RecentDisplayEulaVersion";

        /// <summary>
        /// 前回最後に表示したアンケートのバージョン
        /// </summary>
        public const string RecentDisplaySurveyVersion = "RecentDisplaySurveyVersion";

        /// <summary>
        /// 印刷履歴保存の有無
        /// </summary>
        public const string IsSavePrintHistory = "IsSavePrintHistory";

        /// <summary>
        /// プリンタタイプ選択情報のキー
        /// </summary>
        public const string PrinterType = "PrinterType";

        /// <summary>
        /// プリンタタイプ選択の"未選択"に対応する設定値
        /// </summary>
        public const string PrinterTypeUnknown = "Unknown";

        /// <summary>
        /// プリンタタイプ選択の"PC1"に対応する設定値
        /// </summary>
        public const string PrinterTypeQX10 = "QX10";

        /// <summary>
        /// アナリティクスへのデータ送信同意状態
        /// </summary>
        public const string AnalyticsAgreement = "AnalyticsAgreement";

        /// <summary>
        /// プリンタタイプ選択の"PC2"に対応する設定値
        /// </summary>
        public const string PrinterTypeCP = "CP";

        /// <summary>
        /// プリンタタイプ選択の"PC3"に対応する設定値
        /// </summary>
        public const string PrinterTypeCP2ndG = "CP2ndG";

        /// <summary>
        /// クラウド印刷が同意済みの利用規約バージョン
        /// </summary>
        public const string CloudLinkAgreedTermsVersion = "CloudLinkAgreedTermsVersion";

        /// <summary>
        /// 写真選択の並び順選択情報のキー
        /// </summary>
        public const string SelectPhotoSortOrder = "SelectPhotoSortOrder";

        /// <summary>
        /// 写真選択の並び順選択情報の"新着順"に対応する設定値
        /// </summary>
        public const string SelectPhotoSortOrderNew = "New";

        /// <summary>
        /// 写真選択の並び順選択情報の"古い順"に対応する設定値
        /// </summary>
        public const string SelectPhotoSortOrderOld = "Old";

        /// <summary>
        /// バージョンアップのお知らせ通知日時
        /// </summary>
        public const string VersionUpNotifyTime = "VersionUpNotifyTime";

        /// <summary>
        /// 使い方TIPSで表示しないデコ選択肢の保存
        /// </summary>
        public const string TipsDisabledLayoutList = "TipsDisabledLayoutList";

        /// <summary>
        /// アプリユニーク値のキー
        /// </summary>
        public const string AppUuid = "AppUuid";

        /// <summary>
        /// 国情報
        /// </summary>
        public const string LocaleInfo = "LocaleInfo";

        /// <summary>
        /// バートアシスタントで文字列への置換え理に使用するデコ選択肢のキー
        /// </summary>
        public const string VoiceInteractionDisplayLayoutCategory = "VoiceInteractionDisplayLayoutCategory";

        /// <summary>
        /// 推奨アップデート通知でスキップしたアップデートのバージョン
        /// </summary>
        public const string FirmUpdateSkipVersion = "FirmUpdateSkipVersion";

        /// <summary>
        /// 再表示する必要がある画面でタイムアウト計測を行うための起動時間のキー
        /// </summary>
        public const string RecentLaunchDateTime = "RecentLaunchDateTime";
    }
}
