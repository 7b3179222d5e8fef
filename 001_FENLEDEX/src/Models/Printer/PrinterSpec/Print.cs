using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Models.Printer.PrinterSpec.CP2ndG;
using FENLEDEX.Models.Printer.PrinterSpec.QX10;

namespace FENLEDEX.Models.Printer.PrinterSpec
{
    /// <summary>
    /// Print session: sends the pages to the registered printer of the current printer type
    /// (QX10Print or CP2ndGPrint), as PrinterService's other operations pick it.
    /// </summary>
    public class Print
    {
        /// <summary>
        /// Holds the operation made by the last PrintAsync, so that resume, cancel and background
        /// changes reach it. It stays null until the first print that finds a printer.
        /// </summary>
        private BasePrintSendOperation _operation;
        /// <summary>
        /// Kept here so that an operation created later starts with the current foreground or
        /// background state.
        /// </summary>
        private bool _isBackground;

        public async Task<PrinterPrintResult> PrintAsync(List<HistoryImage> printImages, List<PrintAttributes> printSettings, bool isRestart, int restartPageNo,
                                                         Action<PrinterStatus> changeStatusCallback, CancellationTokenSource prepareCancelSource)
        {
            var printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            PrinterData printer = PrinterService.Instance.GetCurrentPrinter(printerType);
            // Without a registered printer of the current type, no operation is made and
            // _operation keeps its previous value.
            if (printer == null)
            {
                return PrinterPrintResult.GeneralError();
            }

            // Every printer type other than QX10 is sent as CP2ndG.
            if (printerType == PrinterTypeConstans.PrinterType.QX10)
            {
                var qx10Print = new QX10Print { IsBackground = _isBackground };
                // Assigned before the await, so CancelPrint and SetBackground reach this print
                // while it is still running.
                _operation = qx10Print;
                var pages = qx10Print.CreatePrintPages(printImages, printSettings);
                return await qx10Print.PrintAsync(new QX10PrintParams(printer, pages, isRestart, restartPageNo), changeStatusCallback, prepareCancelSource);
            }
            else
            {
                var cp2ndGPrint = new CP2ndGPrint { IsBackground = _isBackground };
                _operation = cp2ndGPrint;
                var pages = cp2ndGPrint.CreatePrintPages(printImages, printSettings);
                return await cp2ndGPrint.PrintAsync(new CP2ndGPrintParams(printer, pages, isRestart, restartPageNo), changeStatusCallback, prepareCancelSource);
            }
        }

        public async Task ReturnableErrorResumePrintAsync()
        {
            // Only a QX10 print resumes after a returnable error. For any other operation this
            // does nothing.
            if (_operation is QX10Print qx10Print)
            {
                await qx10Print.ReturnableErrorResumePrintAsync();
            }
        }

        public void CancelPrint()
        {
            if (_operation is QX10Print qx10Print)
            {
                qx10Print.CancelPrint();
            }
            else if (_operation is CP2ndGPrint cp2ndGPrint)
            {
                cp2ndGPrint.CancelPrint();
            }
        }

        public void OnSleep()
        {
            SetBackground(true);
        }

        public void OnResume()
        {
            SetBackground(false);
        }

        private void SetBackground(bool isBackground)
        {
            _isBackground = isBackground;
            if (_operation != null)
            {
                // Also applied to the operation in progress, not only to the next one.
                _operation.IsBackground = isBackground;
            }
        }
    }
}
