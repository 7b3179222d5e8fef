/*
 * Holds one page's print inputs, set once by the constructor: image path and size, overcoat
 * resource name, paper type, finish and printer-side auto-correction.
 */
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Models.Printer.PrinterSpec.CP2ndG
{
    public class CP2ndGPrintPage
    {
        public string ImageFilePath { get; }
        public long ImageSize { get; }

        /// <summary>
        /// A null or empty name makes the spool entry report no overcoat data.
        /// </summary>
        public string OCResourceName { get; }

        public PaperType PaperType { get; }

        public PrintFinishType PrintFinishType { get; }

        public AutoCorrectionOnPrinterSide AutoCorrectionOnPrinterSide { get; }

        public CP2ndGPrintPage(string imageFilePath, long imageSize, string ocResourceName,
            PaperType paperType, PrintFinishType printFinishType, AutoCorrectionOnPrinterSide autoCorrection)
        {
            ImageFilePath = imageFilePath;
            ImageSize = imageSize;
            OCResourceName = ocResourceName;
            PaperType = paperType;
            PrintFinishType = printFinishType;
            AutoCorrectionOnPrinterSide = autoCorrection;
        }
    }
}
