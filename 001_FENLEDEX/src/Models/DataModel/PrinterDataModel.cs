/*
 * Keeps the current printer type and saves it under the preference key "PrinterType" as one of
 * "CP", "CP2ndG", "QX10" or "Unknown". The constructor reads the saved string back, and every
 * assignment to CurrentPrinterType writes it again. The two PrinterData properties only notify
 * bindings and are not saved here.
 */
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Models.Printer;

namespace FENLEDEX.Models.DataModel
{
    /// <summary>
    /// FENLEDEX printer data model
    /// </summary>
    public class PrinterDataModel : DataModelBase
    {
        public PrinterDataModel()
        {
            // A missing key reads as "Unknown". The field is set directly, so loading raises no
            // change notification and saves nothing.
            string printerTypeStr = Preference.PreferenceUtil.Load("PrinterType", "Unknown");
            switch (printerTypeStr)
            {
                case "CP":
                    _currentPrinterType = PrinterTypeConstans.PrinterType.CP;
                    break;
                case "CP2ndG":
                    _currentPrinterType = PrinterTypeConstans.PrinterType.CP2ndG;
                    break;
                case "QX10":
                    _currentPrinterType = PrinterTypeConstans.PrinterType.QX10;
                    break;
                default:
                    // Any string not written by SavePrinterPreference also maps to Unknown.
                    _currentPrinterType = PrinterTypeConstans.PrinterType.Unknown;
                    break;
            }
        }

        private PrinterData _currentQX10Printer;
        private PrinterData _currentCP2ndGPrinter;
        private PrinterTypeConstans.PrinterType _currentPrinterType;

        public PrinterData CurrentQX10Printer
        {
            get { return _currentQX10Printer; }
            set { SetProperty(ref _currentQX10Printer, value); }
        }

        public PrinterData CurrentCP2ndGPrinter
        {
            get { return _currentCP2ndGPrinter; }
            set { SetProperty(ref _currentCP2ndGPrinter, value); }
        }
        public PrinterTypeConstans.PrinterType CurrentPrinterType
        {
            get { return _currentPrinterType; }
            set 
            { 
                SetProperty(ref _currentPrinterType, value);
                // Saves on every assignment, including one that repeats the current value.
                SavePrinterPreference();
            }
        }

        public void SavePrinterPreference()
        {
            string printerTypeStr;
            // Mirrors the constructor's mapping so values round-trip; for example QX10 is saved as
            // "QX10" and read back as QX10, and any other enum value is saved as "Unknown".
            switch (CurrentPrinterType)
            {
                case PrinterTypeConstans.PrinterType.CP:
                    printerTypeStr = "CP";
                    break;
                case PrinterTypeConstans.PrinterType.CP2ndG:
                    printerTypeStr = "CP2ndG";
                    break;
                case PrinterTypeConstans.PrinterType.QX10:
                    printerTypeStr = "QX10";
                    break;
                default:
                case PrinterTypeConstans.PrinterType.Unknown:
                    printerTypeStr = "Unknown";
                    break;
            }
            Preference.PreferenceUtil.Save("PrinterType", printerTypeStr);
        }
    }
}
