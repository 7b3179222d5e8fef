/*
 * Holds the analytics vocabulary: event names, the values recorded in event parameters grouped by
 * the screen step each belongs to, and the logger interface a platform implements. All names and
 * values are compile-time constants, so assemblies that use them take each value in at their own
 * build and must be rebuilt when one changes. Values are either strings or 0/1-style ints; the
 * matching parameter keys live in AnalystParamConstant.
 */
using System;

namespace FENLEDEX.Models.Analyst
{
	#region Event定数

	/// <summary>
	/// Each constant is an event name, which is the first argument IFirebaseLogger.LogEvent takes,
	/// ahead of the parameter dictionary.
	/// </summary>
	public static class AnalystEventConstant
    {
        /// <summary>
        /// Every event name shares the fenledex_ prefix; keep it for new events.
        /// </summary>
        public const string Analytics_Agree = "fenledex_analytics";          /// 工程A850 アナリスト解析ON/OFF設定

        public const string Launch = "fenledex_app_launch";                  /// 起動除法 起動

        public const string Printer_Select = "fenledex_printer_select";      /// 工程A010(型式選択) 利用モデル選択・決定

        /// <summary>
        /// One event name covers both the SSID path and the QR path, so the way of connecting has
        /// to travel in a parameter (AnalystParamConstant.Connect_Type) rather than in the name.
        /// </summary>
        public const string Connect = "fenledex_printer_connect";            /// 工程A020(SSID入力) 利用プリンタ接続・確認 工程A060(QRコード読込み) 利用プリンタ接続

        public const string Change_Pass = "fenledex_change_pass";            /// 工程A720 パスワード変更方法確認 パスワードを変更・確認

        public const string Firmup = "fenledex_firmup";                      /// 工程720 ファームアップ実行方法確認 プリンターにファームアップを実行 工程A810 ファームアップ成功・失敗確認

        public const string Layout_Select = "fenledex_layout_select";        /// 工程B010(モード選択) 利用レイアウト選択

        public const string Manual_Select = "fenledex_manual_select";        /// 規定項目外 マニュアルボタン押下

        public const string Print = "fenledex_print";                        /// 工程F100(罫線設定) 印刷確定

        /// <summary>
        /// Print2 is a name of its own, not a variant of Print; string comparison treats the two as
        /// unrelated events.
        /// </summary>
        public const string Print2 = "fenledex_print2";                      /// 工程F150(印刷画面) 印刷開始

        public const string Share = "fenledex_share";                        /// 工程F160(印刷画面) 共有操作

        public const string Print_From = "fenledex_print_from";              /// 工程F150(印刷画面) 印刷プレビュー工程からの印刷/履歴情報を経由しての印刷の切り分け

        public const string Print_Complete = "fenledex_print_complete";      /// 工程F080(印刷中画面) 印刷成功・失敗確認

        public const string Photo_Select = "fenledex_photo_select";          /// 工程B100 写真選択から追加 写真一覧画面表示

        public const string SelnevelIdLink = "fenledex_selnevel_id_link";          /// 工程A060(QR/MANUAL選択) SELNEVEL ID連携画面起動
    }

	#endregion

	#region 規定項目値

	/// <summary>
	/// Values to put in event parameters. Several groups reuse one string: the printer-select,
	/// change-pass and firmup values for each model are all "CP1500" or "QX10", so only the event
	/// or parameter name shows which step recorded them.
	/// </summary>
	public static class AnalystValueConstant
    {
        #region 工程A010(型式選択) 利用モデル選択・決定

        public const string CP_Printer = "CP";

        public const string CP1500_Printer = "CP1500";

        public const string QX10_Printer = "QX10";

		#endregion

		#region 工程A060(QR/MANUAL選択) 利用プリンタ接続

		public const string RegisterQR = "QR";

        public const string RegisterManual = "Manual";

		#endregion

		#region 工程B010(モード選択) 利用レイアウト選択

		/// 規定項目の閾値

		public const string Single_Layout = "Select";

        public const string Nup_Layout = "N-up";

        public const string Bookmark_Layout = "Bookmark";

        public const string Shuffle_Layout = "Shuffle";

        public const string Combination_Layout = "Combination";
        
        public const string IdPhoto_Layout = "Id_Photo";
        
        public const string Label_Layout = "Label";

        /// <summary>
        /// The QX10 values add a _QX10 suffix to the single and N-up values, so the same layout
        /// kind on the two printer lines records different strings.
        /// </summary>
        public const string QX10Single_Layout = "Select_QX10";
        public const string QX10Nup_Layout = "N-up_QX10";
		#endregion

		#region 工程B020(サブモード選択) 詳細レイアウト選択

		/// 規定項目の閾値

		public const string LayoutDetail_Single = "single";                 /// Single

        public const string LayoutDetail_2up = "2up";                       /// N-up 2up

        public const string LayoutDetail_4up = "4up";                       /// N-up 4up

        public const string LayoutDetail_8up = "8up";                       /// N-up 8up

        public const string LayoutDetail_Bookmark = "bookmark_top";         /// Bookmark

        public const string LayoutDetail_Bookmark_Bottom = "bookmark_bottom";         /// Bookmark Bottom

        public const string LayoutDetail_Shuffle_8 = "shuffle_8";           /// Shuffle 8 memory

        public const string LayoutDetail_Shuffle_20 = "shuffle_20";         /// Shuffle 20 memory

        public const string LayoutDetail_Combination_4_3 = "combination_4_3";     /// Combination 4:3

        public const string LayoutDetail_Combination_Square = "combination_square"; /// Combination Square

        public const string LayoutDetail_IdPhoto_2x2i = "id_photo_2i_2i";           /// ID Photo 2"x2" 

        public const string LayoutDetail_IdPhoto_40x50 = "id_photo_40_50";          /// ID Photo 40mm x 50mm

        public const string LayoutDetail_IdPhoto_35x45 = "id_photo_35_45";          /// ID Photo 35mm x 45mm

        public const string LayoutDetail_IdPhoto_30x40 = "id_photo_30_40";          /// ID Photo 30mm x 40mm

        public const string LayoutDetail_IdPhoto_25x35 = "id_photo_25_35";          /// ID Photo 25mm x 35mm

        public const string LayoutDetail_IdPhoto_25x30 = "id_photo_25_30";          /// ID Photo 25mm x 30mm

        public const string LayoutDetail_Label_Square = "label_square";             /// Square Label

        public const string LayoutDetail_Label_Mini = "label_mini";                 /// Mini Label

		#region QX10用

		public const string LayoutDetail_Square_Single = "square_single";

        public const string LayoutDetail_Square_1x2 = "square_1x2";

        public const string LayoutDetail_Square_1x3 = "square_1x3";

        public const string LayoutDetail_Square_2x1 = "square_2x1";

        public const string LayoutDetail_Square_2x2 = "square_2x2";

        public const string LayoutDetail_Square_3x1 = "square_3x1";

        /// <summary>
        /// Unlike the other detail values, these contain an upper-case T, so lower-casing a value
        /// before comparing would stop it from matching.
        /// </summary>
        public const string LayoutDetail_Square_T0 = "square_T0";

        public const string LayoutDetail_Square_T90 = "square_T90";

        public const string LayoutDetail_Square_T180 = "square_T180";

        public const string LayoutDetail_Square_T270 = "square_T270";

        public const string LayoutDetail_Square_2x3 = "square_2x3";

        public const string LayoutDetail_Square_3x2 = "square_3x2";

		#endregion

		#endregion

		#region B140(スタンプ編集・文字編集画面) 用紙設定

		/// 規定項目の閾値

		public const string SurfaceFinish_NA = "Not_Applicable";        /// GLOSSY以外

        public const string SurfaceFinish_Gloss100 = "Gloss100";

        public const string SurfaceFinish_Gloss50 = "Gloss50";

        public const string SurfaceFinish_Gloss20 = "Gloss20";

		#endregion

		#region 工程A720 パスワード変更方法確認 パスワードを変更・確認

		/// 規定項目の閾値

		public const string CP1500_Change_Pass = "CP1500";

        public const string QX10_Change_Pass = "QX10";

		#endregion

		#region 工程A810 ファームアップ成功・失敗確認

		/// 規定項目の閾値

		public const string CP1500_Firmup = "CP1500";

        public const string QX10_Firmup = "QX10";

		#endregion

		#region 工程A850 アナリスト解析ON/OFF設定

		/// 規定項目値

		public const int DisAgree = 0;

        /// <summary>
        /// Consent is recorded as an int, 0 for disagree and 1 for agree, not as a bool; most flag
        /// pairs below follow the same 0 = not used, 1 = used pattern.
        /// </summary>
        public const int Agree = 1;

		#endregion

		#region 工程B140(スタンプ編集・文字編集・共通初期設定画面) 加飾オプションの使用 

		/// 規定項目値

		public const int DecorationNoUse = 0;

        public const int DecorationUse = 1;

		#endregion

		#region 工程F010(レイアウト詳細画面) 写真データ保存

		/// 規定項目値

		public const int HistoryNoSave = 0;

        public const int HistorySave = 1;

		#endregion

		#region 工程F030(罫線設定画面 or F080(印刷画面) 印刷ルート分岐

		/// 規定項目値

		public const int PrintFromPreview = 0;

        public const int PrintFronHistory = 1;

		#endregion

		#region 工程F030(罫線設定画面) HEIF形式出力

		/// 規定項目値

		public const int HeifHeicNoUse = 0;

        public const int HeifHeicUse = 1;

		#endregion

		#region 工程F030(罫線設定画面) QRスタンプ出力

		/// 規定項目値

		public const int QRStampNoUse = 0;

        public const int QRStampUse = 1;

		#endregion

		#region 工程F030(罫線設定画面) 自動補正スイッチ

		/// 規定項目値

		public const int AutoCorrectionOn = 0;

        /// <summary>
        /// This pair runs opposite to the pattern above: 1 records the switch off, in line with the
        /// parameter key num_auto_correction_off, and 0 records it on.
        /// </summary>
        public const int AutoCorrectionOff = 1;

		#endregion

		#region 工程B140(スタンプ編集・文字編集・共通初期設定画面) シャッフルのアンドゥ・リドゥ操作

		/// 規定項目値

		public const int ShuffleUndoRedoNoUse = 0;

        public const int ShuffleUndoRedoUse = 1;

		#endregion

		#region 工程F140(罫線設定画面) コーナーのチェックボックス

		public const int CornerOff = 0;

        public const int CornerOn = 1;

		#endregion

		#region 工程F080(印刷画面) 回復性/非回復性エラーの発生有無

		/// <summary>
		/// AnalystParamConstant has separate keys for recoverable and unrecoverable errors that
		/// take these same two values, so only the key tells which kind of error is meant.
		/// </summary>
		public const int ErrNoOccur = 0;

        public const int ErrOccur = 1;

		#endregion

		#region 位置/編集

		public const int PhotoOrderNormal = 0;
        public const int PhotoOrderReverse = 1;

        public const int LayoutOperationUnused = 0;

        public const int LayoutOperationUsed = 1;

		#endregion

		#region リンク押下

		/// <summary>
		/// Only the tapped value exists; no constant stands for no tap.
		/// </summary>
		public const int LinkTap = 1;

		#endregion

		#region 工程F030(罫線設定画面) 最大デバイス保存可能画像枚数

		/// <summary>
		/// Holds the same string, Not_Applicable, as SurfaceFinish_NA, so that value alone does not
		/// show which parameter it came from.
		/// </summary>
		public const string MaxDeviceImage_Cnt_NA = "Not_Applicable";

		/// <summary>
		/// The buckets are strings, so ordinal sorting does not follow the numbers: "10000more"
		/// sorts before "1more" and "2000more".
		/// </summary>
		public const string MaxDeviceImage_Cnt_1More = "1more";

		public const string MaxDeviceImage_Cnt_500More = "500more";

		public const string MaxDeviceImage_Cnt_1000More = "1000more";

		public const string MaxDeviceImage_Cnt_2000More = "2000more";

		public const string MaxDeviceImage_Cnt_3000More = "3000more";

		public const string MaxDeviceImage_Cnt_5000More = "5000more";

		public const string MaxDeviceImage_Cnt_10000More="10000more";

		#endregion

		#region 規定項目外 マニュアルボタン押下

		/// <summary>
		/// Each manual value is prefixed with the printer model, so the same manual topic on CP1500
		/// and QX10 gives different strings.
		/// </summary>
		public const string Manual_CP1500_Ink = "CP1500_Ink";

		public const string Manual_CP1500_Paper = "CP1500_Paper";

		public const string Manual_CP1500_QR = "CP1500_QR";

		public const string Manual_CP1500_ManualURL = "CP1500_ManualURL";

		public const string Manual_CP1500_AddToSiri = "CP1500_AddToSiri";

		public const string Manual_CP1500_CancelAddToSiri = "CP1500_CancelAddToSiri";

		public const string Manual_QX10_Paper = "QX10_Paper";

		public const string Manual_QX10_Ink = "QX10_Ink";

		public const string Manual_QX10_Print = "QX10_Print";

		public const string Manual_QX10_Charge = "QX10_Charge";
		#endregion
	}

	#endregion

	#region インターフェイス

	/// <summary>
	/// LogEvent's parameter values are typed object, so both the string and the int values above
	/// fit in one dictionary.
	/// </summary>
	public interface IFirebaseLogger
    {
        void SetCollectionEnabled(bool isEnable);

        void LogEvent(string name, System.Collections.Generic.Dictionary<string, object> parameter);

        void SetUserPropertyString(string name, string value);

        bool IsAnalystAvailable();
    }

	#endregion
}
