/*
 * Bundles one print job's inputs, all set once by the constructor: target printer, page list and
 * restart request.
 */
using System.Collections.Generic;

namespace FENLEDEX.Models.Printer.PrinterSpec.CP2ndG
{
    public class CP2ndGPrintParams
    {
        public PrinterData Printer { get; }
        public List<CP2ndGPrintPage> PrintPages { get; }
        public bool IsRestart { get; }
        /// <summary>
        /// One-based page number; used only when IsRestart is true and the value is above zero.
        /// </summary>
        public int RestartPageNo { get; }

        public CP2ndGPrintParams(PrinterData printer,
            List<CP2ndGPrintPage> printPages, bool isRestart, int restartPageNo)
        {
            this.Printer = printer;
            this.PrintPages = printPages;
            this.IsRestart = isRestart;
            this.RestartPageNo = restartPageNo;
        }
    }
}
