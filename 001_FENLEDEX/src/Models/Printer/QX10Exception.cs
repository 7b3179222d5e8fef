using System;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// SELPHY QX10の例外
    /// </summary>
    public class QX10Exception : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message"></param>
        public QX10Exception(string message) : base(string.Format(message))
        {

        }
    }
}
