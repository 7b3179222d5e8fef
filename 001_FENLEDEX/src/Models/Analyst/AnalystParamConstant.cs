namespace FENLEDEX.Models.Analyst
{
	#region パラメータ定数

	/// <summary>
	/// Parameter keys: str_ marks string values and num_ marks numeric ones. Printer_Select and
	/// Use_Printer share the same key string, so both log under one key.
	/// </summary>
	public static class AnalystParamConstant
    {
        /// 工程A850 アナリスト解析ON/OFF設定

        public const string Analytics_Agree = "num_agree";

		/// 起動除法 起動

		public const string Launch = "str_lang";

		/// 工程A010(型式選択) 利用モデル選択・決定

		public const string Printer_Select = "str_printer";

		/// 工程A020(SSID入力) 利用プリンタ接続/工程A060(QR/MANUAL選択) 利用プリンタ接続	

		public const string Connect_Type = "str_connect_type";   /// QR/MANUAL区別

		/// 工程A020(SSID入力) 利用プリンタ接続・確認

		public const string Connect_Failre = "num_connect_failure";  /// 接続失敗回数

		/// 工程720 ファームアップ実行方法確認 プリンターにファームアップを実行/工程A810 ファームアップ成功・失敗確認

		public const string FirmVer = "str_firm_ver";
        
        /// 工程A720 パスワード変更方法確認 パスワードを変更・確認
        public const string Change_Pass = "str_change_pass";
        /// 工程A720 ファームアップ実行方法確認 プリンターにファームアップを実行
        public const string Firmup = "str_firmup";

		/// 工程B010(モード選択) 利用レイアウト選択

		public const string Layout = "str_layout";

		/// 規定項目外 マニュアルボタン押下

		public const string Manual_Select = "str_manual";  /// Manual選択値

		/// 工程F080(印刷画面) 印刷対象プリンタ

		public const string Use_Printer = "str_printer";

		/// 工程F030(罫線設定画面) 画像の枚数

		public const string Image_Cnt = "num_image_cnt";  /// 合計

		/// <summary>
		/// The per-source counts below break down the total logged under Image_Cnt.
		/// </summary>
		public const string LocalImage_Cnt = "num_local_image_cnt";  /// 「写真フォルダから」

		public const string ImageSelnevelImage_Cnt = "num_imagecanon_image_cnt";        /// 「imageSelnevel」

		public const string InstagramImage_Cnt = "num_instagram_image_cnt";        /// 「Instagram」

		public const string GooglePhotsImage_Cnt = "num_googlephotos_image_cnt";      /// 「Google Photos」

		/// 工程F030(罫線設定画面) 用紙サイズ

		public const string Paper_Size = "str_paper_size";

		/// 工程F030(罫線設定画面) レイアウトのパターン

		public const string Layout_Detail = "str_layout_detail";

		/// 工程F030(罫線設定画面) 加飾項目の使用

		public const string Frame = "num_frame";

        /// <summary>
        /// Each decoration key holds a numeric use flag, in the same way as Frame above.
        /// </summary>
        public const string Filter = "num_filter";

        public const string Stamp = "num_stamp";

        public const string Text = "num_text";
        
        public const string Paint = "num_paint";

        public const string Overcoat = "num_overcote";

        public const string OvercoatWhite = "num_overcoat_white";

        public const string OvercoatColor = "num_overcoat_color";

        /// 工程F010(レイアウト詳細画面) 写真データ保存

        public const string History_Save = "num_history";

		/// 工程F030(罫線設定画面) 総ページ数

		public const string Layout_Page_Cnt = "num_layout_page_cnt";

		/// 工程F030(罫線設定画面) 最大デバイス保存可能画像枚数

		public const string MaxDeviceImage_Cnt = "str_max_device_image_cnt";

		/// 工程F030(罫線設定画面) HEIF形式出力

		public const string Heif_Heic = "num_heif_heic";

		/// 工程F030(罫線設定画面) 用紙の質感

		public const string Surface_Finish = "str_surface_finish";

		/// 工程F030(罫線設定画面) QRスタンプ出力

		public const string QR_Stamp = "num_qr_stamp";

		/// 工程F030(罫線設定画面) 自動補正スイッチ

		public const string Auto_Correction_Off = "num_auto_correction_off";

		/// 工程B140(スタンプ編集・文字編集・共通初期設定画面) シャッフルのアンドゥ・リドゥ操作

		public const string Shuffle_Undo_Redo = "num_shuffle_undo_redo";

		/// 工程F140(罫線設定画面) コーナーのチェックボックス

		public const string Corner = "num_corner";

		/// 工程F150(印刷プレビュー画面) 共有ボタンを押下した回数

		public const string Share_Cnt = "num_share";

		/// 工程F150(印刷プレビュー画面) 履歴情報を経由した印刷回数

		public const string From_History = "num_from_history";

		/// 工程F150(印刷プレビュー画面) 印刷に要した用紙枚数

		public const string Print_Paper_Cnt = "num_print_paper_cnt";

		/// 工程F080(印刷画面) 回復性/非回復性エラーの発生有無

		public const string Recoverable_Err = "num_recoverable_error";   /// 回復性エラーの発生有無

		/// <summary>
		/// Both error keys take ErrNoOccur (0) or ErrOccur (1).
		/// </summary>
		public const string Unrecoverable_Err = "num_unrecoverable_error";  /// 非回復性エラーの発生有無

		/// 工程B110(写真一覧画面)/工程B120(編集一覧画面) 位置/編集

		public const string Photo_Order = "num_photo_order";  /// 選定写真画像の位置変更

		/// <summary>
		/// Photo_Order takes PhotoOrderNormal (0) or PhotoOrderReverse (1).
		/// </summary>
		public const string Photo_Edit = "num_photo_edit";   /// 写真一覧・編集一覧画面の切替

		/// 工程B140(罫線設定画面) 日付

		public const string Date = "num_date";

		/// 工程B140(罫線設定画面) トリミング

		public const string Trimming = "num_trimming";

		/// 工程B140(罫線設定) アンドゥ・リドゥ

		public const string Undo_Redo = "num_undo_redo";

		/// 工程B140(罫線設定) 削除

		public const string Delete_Page = "num_delete_page";

        /// 工程A060(QR/MANUAL選択) Selnevel ID連携

        public const string SelnevelIdLink = "num_selnevel_id_link";
    }

	#endregion
}
