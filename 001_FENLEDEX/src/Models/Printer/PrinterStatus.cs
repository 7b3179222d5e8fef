using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;
using System;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    ///  プリンター情報クラス
    /// </summary>
    public class PrinterStatus
    {
        /// <summary>
        ///  プリンター状態
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            ///  接続なし
            /// </summary>
            NoConnect,

            /// <summary>
            ///  接続中
            /// </summary>
            Connecting,

            /// <summary>
            ///  他ユーザー使用中
            /// </summary>
            Busy,

            /// <summary>
            ///  プリンタ未発見
            /// </summary>
            NotFound,

            /// <summary>
            ///  印刷準備中
            /// </summary>
            PrintPrepare,

            /// <summary>
            ///  印刷中
            /// </summary>
            Printing,

            /// <summary>
            ///  ファームアップ中
            /// </summary>
            Firmup,

            /// <summary>
            ///  HEAT動作前待機中
            /// </summary>
            HeatWaiting,

            /// <summary>
            ///  リターナブルエラー
            /// </summary>
            ReturnableError,

            /// <summary>
            ///  エラー（一時停止）
            /// </summary>
            ErrorPausing,

            /// <summary>
            ///  印刷リジューム待機
            /// </summary>
            ResumeWaiting,

            /// <summary>
            ///  ノットリターナブルエラー（完全停止）
            /// </summary>
            NotReturnableError,

            /// <summary>
            ///　バッテリー残量不足(CP2ndG)
            /// </summary>
            LowBattery,

            /// <summary>
            /// 完了
            /// </summary>
            Finish,

            /// <summary>
            /// 印刷キャンセル中（印刷ヘッドの後片付け）
            /// </summary>
            CancelWait
        }

        /// <summary>
        ///  印刷中の進捗状態
        /// </summary>
        public enum PrintingProgressType
        {
            None,

            /// <summary>
            ///  プリンタへの印刷データ転送中
            /// </summary>
            SendingPrintData,

            /// <summary>
            ///  印刷準備中
            /// </summary>
            Prepare,

            /// <summary>
            ///  イエロー
            /// </summary>
            Yellow,

            /// <summary>
            ///  マゼンタ
            /// </summary>
            Magenta,

            /// <summary>
            ///  シアン
            /// </summary>
            Cyan,

            /// <summary>
            ///  オーバーコート
            /// </summary>
            Overcoat
        }

        /// <summary>
        /// リターナブルエラー種一覧
        /// </summary>
        public enum ReturnableErrorType
        {
            /// <summary>
            /// エラーなし
            /// </summary>
            None,

            /// <summary>
            /// インク切れ
            /// </summary>
            InkEnd,

            /// <summary>
            /// インクカセット未装着
            /// </summary>
            NoInkCassette,

            /// <summary>
            /// 対象外のインクカセットの装着
            /// </summary>
            UnknownInkCassette,

            /// <summary>
            /// 用紙未装着（給紙トレイ排出トレイ未装着、給紙トレイ排出トレイ空）
            /// </summary>
            PaperNotSet,

            /// <summary>
            /// 用紙ジャム
            /// </summary>
            PaperAbnormal,

            /// <summary>
            /// 給紙センサエラー
            /// </summary>
            PaperFeedSensor,

            /// <summary>
            /// カバーオープン
            /// </summary>
            CoverOpen,

            /// <summary>
            /// 給紙エラー
            /// </summary>
            PaperPickWait,

            /// <summary>
            /// 給紙ガイドエラー（給紙トレイ未装着）
            /// </summary>
            NoTray,

            /// <summary>
            /// 給紙ガイドエラー（給紙トレイサイズ相違）
            /// </summary>
            DifferentTraySize,

            /// <summary>
            /// 給紙ガイドエラー（インクカセッ卜サイズ相違（レイアウトサイズと相違））
            /// </summary>
            DifferentInkCassetteSize,

            /// <summary>
            /// 給紙ガイドエラー（インクカセット種類相違）
            /// </summary>
            DifferentInkCassetteKind,

            /// <summary>
            /// 給紙ガイドエラー（給紙トレイ未装着、インクカセッ卜未装着）
            /// </summary>
            NoTrayAndNoInkCassette,

            /// <summary>
            /// 給紙ガイドエラー（給紙トレイサイズ相違、インクカセット相違）
            /// </summary>
            DifferentTrayAndDifferentInkCassette,

            /// <summary>
            /// バッテリー残量不足(CP2ndG)
            /// </summary>
            LowBatteryCP2ndG,

            // 未定義
            Undefined
        }

        /// <summary>
        ///  ステータス
        /// </summary>
        public StatusType Status { get; set; }

        /// <summary>
        ///  エラー情報  [リターナブルエラー]
        /// </summary>
        public ReturnableErrorType ReturnableError { get; set; }

        /// <summary>
        ///  印刷データ送信中ページNo
        /// </summary>
        public int SendingDataPageNum { get; set; }

        /// <summary>
        ///  印刷中ページNo。プリンター側は0から始まるため、実際に使用するときは+1すること
        /// </summary>
        public int PrintingPageNum { get; set; }

        /// <summary>
        ///  印刷ページ総数
        /// </summary>
        public int TotalPageNum { get; set; }

        /// <summary>
        ///  印刷中の進捗状態
        /// </summary>
        public PrintingProgressType Progress { get; set; }

        /// <summary>
        /// バッテリー残量
        /// </summary>
        public PrinterConstants.BatteryLevelType BatteryLevel { get; set;}

        /// <summary>
        /// 外部バッテリーの接続状態 
        /// </summary>
        public PrinterConstants.PowerInfoType PowerInfo { get; set;}

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public PrinterStatus()
        {
            // A new status starts disconnected, on battery power, with no pages.
            this.Status = StatusType.NoConnect;
            this.SendingDataPageNum = 0;
            this.PrintingPageNum = 0;
            this.TotalPageNum = 0;
            this.Progress = PrintingProgressType.None;
            this.BatteryLevel = PrinterConstants.BatteryLevelType.None;
            this.PowerInfo = PrinterConstants.PowerInfoType.BatteryPowered;
        }

        /// <summary>
        ///  プリンター情報クラス初期化
        /// </summary>
        /// <param name="total"> 印刷ページ数 </param>
        public void Init(int total)
        {
            // Same as the constructor, except that it sets the page total for a new print job.
            this.Status = StatusType.NoConnect;
            this.SendingDataPageNum = 0;
            this.PrintingPageNum = 0;
            this.TotalPageNum = total;
            this.Progress = PrintingProgressType.None;
            this.BatteryLevel = PrinterConstants.BatteryLevelType.None;
            this.PowerInfo = PrinterConstants.PowerInfoType.BatteryPowered;
        }

        /// <summary>
        ///  プリンター情報クラスリセット
        /// </summary>
        /// <param name="stat">ステータス情報</param>
        public void Reset(StatusType stat)
        {
            // Sets the given status and clears all counters, including the page total.
            this.Status = stat;
            this.SendingDataPageNum = 0;
            this.PrintingPageNum = 0;
            this.TotalPageNum = 0;
            this.Progress = PrintingProgressType.None;
            this.BatteryLevel = PrinterConstants.BatteryLevelType.None;
            this.PowerInfo = PrinterConstants.PowerInfoType.BatteryPowered;

        }
    }
}
