/*
 * Mirrors the current printer type and the current QX10 and CP2ndG printer records from the
 * application-wide PrinterDataModel as bindable properties. On construction it copies all three
 * values, then subscribes to the data model's PropertyChanged and copies only the property whose
 * name arrives. The printer setters are private, so these values change only through that copy
 * step. PrinterTypeItemViewModel listens to this class's notifications by the same property names.
 */
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.DataModel;
using FENLEDEX.Models.Printer;
using FENLEDEX.ViewModels.ModelBase;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.ViewModels.Shared
{
    /// <summary>
    /// Printer view model class.
    /// </summary>
    public class PrinterViewModel : ApplicationViewModelBase
    {
        #region property
        /// <summary>
        /// Gets or sets the type of the current printer.
        /// </summary>
        /// <value>The type of the current printer.</value>
        public PrinterType CurrentPrinterType
        {
            get
            {
                return _currentPrinterType;
            }
            set
            {
                SetProperty(ref _currentPrinterType, value);
            }
        }

        /// <summary>
        /// Gets the current qx10 printer.
        /// </summary>
        /// <value>The current qx10 printer.</value>
        public PrinterData CurrentQX10Printer
        {
            get
            {
                return _currentQX10Printer;
            }
            private set
            {
                SetProperty(ref _currentQX10Printer, value);
            }
        }

        /// <summary>
        /// Gets the current cP 2nd gprinter.
        /// </summary>
        /// <value>The current cP 2nd gprinter.</value>
        public PrinterData CurrentCP2ndGPrinter
        {
            get
            {
                return _currentCP2ndGPrinter;
            }
            private set
            {
                SetProperty(ref _currentCP2ndGPrinter, value);
            }
        }

        #endregion

        #region field
        PrinterType _currentPrinterType;

        PrinterData _currentQX10Printer;

        PrinterData _currentCP2ndGPrinter;

        /// <summary>
        /// Read from App.ApplicationCurrentDataModel when the field initializer runs, before the
        /// constructor body. If it is null, the view model never binds and every property keeps its
        /// default.
        /// </summary>
        PrinterDataModel bindingItemDataModel = App.ApplicationCurrentDataModel.PrinterDataModel;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:FENLEDEX.ViewModels.Shared.PrinterViewModel"/> class.
        /// </summary>
        public PrinterViewModel() : base()
        {
            if (bindingItemDataModel != null)
            {                
                // Current values are copied before subscribing, so the view model starts in step
                // even if the data model never changes again.
                BindingPrinterDataModel(bindingItemDataModel);
                bindingItemDataModel.PropertyChanged += PrinterPropertyChanged;
            }
        }

        ~PrinterViewModel()
        {
            if (bindingItemDataModel != null)
            {
                bindingItemDataModel.PropertyChanged -= PrinterPropertyChanged;
            }
        }

        #region private method

        void BindingPrinterDataModel(PrinterDataModel printerDataModel)
        {
            CurrentQX10Printer = printerDataModel.CurrentQX10Printer;
            CurrentCP2ndGPrinter = printerDataModel.CurrentCP2ndGPrinter;
            CurrentPrinterType = printerDataModel.CurrentPrinterType;
        }

        void PrinterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A sender that is not a PrinterDataModel is logged at info level and ignored; names
            // other than the three below fall through the switch with no effect.
            if (!(sender is PrinterDataModel changedDataModel))
            {
                DebugLog.Info(this, "Invalid paramater. ChangedDataModel is null.");
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(PrinterDataModel.CurrentQX10Printer):
                    {
                        // Each case copies only the property that was named, under the same
                        // property name on this view model, which is the name its own listeners
                        // match on.
                        CurrentQX10Printer = changedDataModel.CurrentQX10Printer;
                        break;
                    }
                case nameof(PrinterDataModel.CurrentCP2ndGPrinter):
                    {
                        CurrentCP2ndGPrinter = changedDataModel.CurrentCP2ndGPrinter;
                        break;
                    }
                case nameof(PrinterDataModel.CurrentPrinterType):
                    {
                        CurrentPrinterType = changedDataModel.CurrentPrinterType;
                        break;
                    }
            }
        }
        #endregion
    }
}
