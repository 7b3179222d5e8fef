/*
 * Exception for errors reported by a printer, carrying only a message.
 */
using System;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンターからの例外情報を保持するクラスを定義します。
    /// </summary>
    public class PrinterException : Exception
    {
        public PrinterException(string message) : base(string.Format(message))
        {
            ;   // 処理なし
        }
    }
}
