/*
 * Holds one QX10 print job: the target printer, its pages, and whether it restarts part-way
 * through.
 */
using System.Collections.Generic;

namespace FENLEDEX.Models.Printer.PrinterSpec.QX10
{
    /// <summary>
    /// QX10用印刷データ
    /// </summary>
    public class QX10PrintParams
    {
        public PrinterData Printer { get; }

        public List<QX10PrintPage> PrintPages { get; }

        public bool IsRestart { get; }

        /// <summary>
        /// RestartPageNo is 1-based; PrintingThread uses it only when IsRestart is set and its
        /// value is greater than 0.
        /// </summary>
        public int RestartPageNo { get; }

        public QX10PrintParams(PrinterData printer, List<QX10PrintPage> printPages, bool isRestart, int restartPageNo)
        {
            this.Printer = printer;
            this.PrintPages = printPages;
            this.IsRestart = isRestart;
            this.RestartPageNo = restartPageNo;
        }
    }
}
