/*
 * Carries the outcome of a print run: a result kind, a non-returnable error kind and a
 * printed-page count; Init resets these to success, none and zero, and GeneralError builds a
 * ready-made failure.
 */
using FENLEDEX.Constants;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    ///  プリンタ印刷結果クラス
    /// </summary>
    public class PrinterPrintResult
    {
        /// <summary>
        ///  プリンタ印刷結果
        /// </summary>
        public PrinterConstants.PrintResultType Result { get; set; }

        /// <summary>
        /// エラー情報 [リターナブルエラー以外のエラー]
        /// </summary>
        public PrinterConstants.NotReturnableErrorType NotReturnableError { get; set; }

        /// <summary>
        /// 印刷済みページ
        /// </summary>
        public int PrintedPage { get; set; }

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public PrinterPrintResult()
        {
        }

        /// <summary>
        ///  印刷結果クラス初期化
        /// </summary>
        public void Init()
        {
            this.Result = PrinterConstants.PrintResultType.Success;
            this.NotReturnableError = PrinterConstants.NotReturnableErrorType.None;
            this.PrintedPage = 0;
        }

        /// <summary>
        /// Only Result is set here, so NotReturnableError and PrintedPage keep their type defaults
        /// rather than the values Init assigns.
        /// </summary>
        public static PrinterPrintResult GeneralError()
        {
            return new PrinterPrintResult {
                Result = PrinterConstants.PrintResultType.GeneralError
            };
        }
    }
}
