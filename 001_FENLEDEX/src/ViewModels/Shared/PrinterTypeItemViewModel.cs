/*
 * Backs one entry in a printer-type picker. From the PrinterType it is given, it fills a localized
 * title, a description, an icon file name and a "use new printer" label. It keeps its selection,
 * description and "use new printer" visibility in step with the shared
 * ApplicationCurrentViewModel.PrinterViewModel by listening to that view model's PropertyChanged.
 * Touch commands drive Highlighted, and a release inside hands the item to the SelectedAction
 * supplied by the owner, while UseNewPrinterCommand passes the PrinterType to a second supplied
 * command. The event handler reaches the item only through a WeakReference, and the finalizer
 * removes that handler from the shared view model.
 */
using System;
using System.ComponentModel;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.ViewModels.Shared
{
    /// <summary>
    /// Printer type item view model.
    /// </summary>
    public class PrinterTypeItemViewModel : ApplicationViewModelBase
    {
        #region field        
        bool _isSelected;

        /// <summary>
        /// Handler registered on the shared printer view model; it holds this item only weakly.
        /// </summary>
        PropertyChangedEventHandler _printerChangedHandler;

        PrinterType _printerType;

        string _printerTitle;

        string _printerDescription;

        string _printerTypeIconSource;

        DelegateCommandBase<PrinterTypeItemViewModel> _selectedAction;

        bool _highlighted;

        DelegateCommand _touchDown;

        DelegateCommand _touchUpOutside;

        DelegateCommand _touchUpInside;

        string _useNewPrinterTitle;

        DelegateCommandBase<PrinterType> _useNewPrinterSelectedAction;

        DelegateCommand _useNewPrinterCommand;

        /// <summary>
        /// Visibility flags for the "use new printer" entry, one per printer type. They start from
        /// the constructor's tuple, and after that they are only ever changed to false, when the
        /// matching current printer in PrinterViewModel becomes null.
        /// </summary>
        private bool IsUseNewPrinterQX10Visible { get; set; }

        private bool IsUseNewPrinterCP1500Visible { get; set; }
        #endregion

        #region property
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:FENLEDEX.ViewModels.Shared.PrinterTypeItemViewModel"/> is selected.
        /// </summary>
        /// <value><c>true</c> if is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Gets or sets the type of the printer.
        /// </summary>
        /// <value>The type of the printer.</value>
        public PrinterType PrinterType
        {
            get { return _printerType; }
            set { SetProperty(ref _printerType, value); }
        }

        public string PrinterTitle
        {
            get { return _printerTitle; }
            set { SetProperty(ref _printerTitle, value); }
        }

        public string PrinterDescription
        {
            get { return _printerDescription; }
            set { SetProperty(ref _printerDescription, value); }
        }

        public string PrinterTypeIconSource
        {
            get { return _printerTypeIconSource; }
            set { SetProperty(ref _printerTypeIconSource, value); }
        }

        public DelegateCommandBase<PrinterTypeItemViewModel> SelectedAction
        {
            get { return _selectedAction; }
            set { SetProperty(ref _selectedAction, value); }
        }

        public bool Highlighted
        {
            get { return _highlighted; }
            set { SetProperty(ref _highlighted, value); }
        }

        /// <summary>
        /// Starts true. When it is false, TouchDownCommand skips highlighting, but touch-up still
        /// clears Highlighted and TouchUpInside still runs SelectedAction.
        /// </summary>
        bool _touchEnabled = true;

        public bool TouchEnabled
        {
            get { return _touchEnabled; }
            set { SetProperty(ref _touchEnabled, value); }
        }

        public DelegateCommand TouchDown
        {
            get
            {
                // Each touch command is created on first read and then reused, so every binding
                // gets the same command instance.
                return _touchDown ?? (_touchDown = new DelegateCommand(TouchDownCommand));
            }
        }

        public DelegateCommand TouchUpOutside
        {
            get
            {
                return _touchUpOutside ?? (_touchUpOutside = new DelegateCommand(TouchUpOutSideCommand));
            }
        }

        public DelegateCommand TouchUpInside
        {
            get
            {
                return _touchUpInside ?? (_touchUpInside = new DelegateCommand(TouchUpInsideCommand));
            }
        }

        public string UseNewPrinterTitle
        {
            get { return _useNewPrinterTitle; }
            set { SetProperty(ref _useNewPrinterTitle, value); }
        }

        public DelegateCommandBase<PrinterType> UseNewPrinterSelectedAction
        {
            get { return _useNewPrinterSelectedAction; }
            set { SetProperty(ref _useNewPrinterSelectedAction, value); }
        }

        public DelegateCommand UseNewPrinterCommand
        {
            get
            {
                return _useNewPrinterCommand ?? (_useNewPrinterCommand = new DelegateCommand(OnUseNewPrinterTapped));

            }
        }

        /// <summary>
        /// Reads private flags; PrinterViewModelPropertyChanged raises the change notification for
        /// this property when it sets a flag to false.
        /// </summary>
        public bool IsUseNewPrinterVisible
        {
            get
            {
                // This property has no setter or backing field, so bindings only see a flag change
                // when the change for this name is raised explicitly. CP, Other and any unlisted
                // type report false.
                switch (PrinterType)
                {
                    case PrinterType.QX10:
                        return IsUseNewPrinterQX10Visible;

                    case PrinterType.CP1500:
                        return IsUseNewPrinterCP1500Visible;

                    default:
                        return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:FENLEDEX.ViewModels.Shared.PrinterTypeItemViewModel"/> class.
        /// </summary>
        /// <param name="printerType">Printer type.</param>
        /// <param name="isSelected">True - Item is selected, False - Item not selected</param>
        /// <param name="selectedAction">The selected item action command.</param>
        public PrinterTypeItemViewModel(PrinterType printerType, bool isSelected, 
                                        DelegateCommandBase<PrinterTypeItemViewModel> selectedAction,
                                        DelegateCommandBase<PrinterType> useNewPrinterSelectedAction,
                                        (bool, bool) isUseNewPrinterVisible)
        {
            // PrinterType must be assigned before the Get* helpers below, since each one switches
            // on it. IsSelected comes from the caller here and is only recomputed when
            // CurrentPrinterType changes.
            IsSelected = isSelected;
            PrinterType = printerType;
            PrinterTitle = GetTitle();
            PrinterDescription = GetDescription();
            SelectedAction = selectedAction;
            PrinterTypeIconSource = GetPrinterIcon();
            UseNewPrinterTitle = GetUseNewPrinterTitle();
            UseNewPrinterSelectedAction = useNewPrinterSelectedAction;
            // Item1 is the QX10 flag and Item2 the CP1500 flag; only the flag that matches
            // PrinterType affects IsUseNewPrinterVisible.
            IsUseNewPrinterQX10Visible = isUseNewPrinterVisible.Item1;
            IsUseNewPrinterCP1500Visible = isUseNewPrinterVisible.Item2;
            // The lambda captures only this WeakReference and not this, so the long-lived shared
            // view model's event list does not keep the item alive. Once the item is collected,
            // the handler does nothing.
            var weakSelf = new WeakReference<PrinterTypeItemViewModel>(this);
            _printerChangedHandler = (s, e) =>
            {
                if (weakSelf.TryGetTarget(out var target))
                {
                    target.PrinterViewModelPropertyChanged(s, e);
                }
            };
            // The subscription comes after every field is set, so a notification handled on this
            // item finds its texts and flags already filled.
            ApplicationCurrentViewModel.PrinterViewModel.PropertyChanged += _printerChangedHandler;
        }

        /// <summary>
        /// The shared view model holds this item only through a weak reference, so the finalizer
        /// can run while that view model is still alive.
        /// </summary>
        ~PrinterTypeItemViewModel()
        {
            // This removes the exact delegate instance stored in _printerChangedHandler; a newly
            // written lambda would not match, and nothing would be removed.
            ApplicationCurrentViewModel.PrinterViewModel.PropertyChanged -= _printerChangedHandler;
        }

        #region private method

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <returns>The title.</returns>
        private string GetTitle()
        {
            // Only CP, CP1500 and QX10 get a localized name; Other and any unlisted value return
            // the empty string.
            string printerName = "";
            switch (PrinterType)
            {
                case PrinterType.CP:
                    printerName = LocalizeStrings.gl_Printer_CP;
                    break;
                case PrinterType.CP1500:
                    printerName = LocalizeStrings.gl_Printer_CP1500;
                    break;
                case PrinterType.QX10:
                    printerName = LocalizeStrings.gl_Printer_QX10;
                    break;
                case PrinterType.Other:
                    break;
            }
            return printerName;
        }

        /// <summary>
        /// Gets the description of printer.
        /// </summary>
        /// <returns>The description.</returns>
        private string GetDescription()
        {
            // CP gets a fixed localized text, CP1500 and QX10 show the registration date of the
            // matching current printer held by PrinterViewModel, and Other stays empty.
            string description = "";
            switch (PrinterType)
            {
                case PrinterType.CP:
                    description = LocalizeStrings.gl_Printer_CP_Description;
                    break;
                case PrinterType.CP1500:
                    // Any exception while reading the printer or formatting the date is logged,
                    // and the description stays empty instead of the exception propagating to the
                    // constructor or the change handler.
                    try
                    {
                        // With no current CP1500 printer the description stays empty;
                        // PrinterViewModelPropertyChanged calls this method again when
                        // CurrentCP2ndGPrinter changes.
                        if (ApplicationCurrentViewModel.PrinterViewModel.CurrentCP2ndGPrinter != null)
                        {
                            // RegistrationDate is converted to local time before formatting, and
                            // the result is placed into the localized registration-date template.
                            var registrationDateString = GetRegistrationDateString(ApplicationCurrentViewModel.PrinterViewModel.CurrentCP2ndGPrinter?.RegistrationDate.ToLocalTime());
                            description = string.Format(LocalizeStrings.gl_Printer_Registration_Date, registrationDateString);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        DebugLog.Error(this, ex);
                    }
                    break;
                case PrinterType.QX10:
                    try
                    {
                        if (ApplicationCurrentViewModel.PrinterViewModel.CurrentQX10Printer != null)
                        {
                            var registrationDateString = GetRegistrationDateString(ApplicationCurrentViewModel.PrinterViewModel.CurrentQX10Printer?.RegistrationDate.ToLocalTime());
                            description = string.Format(LocalizeStrings.gl_Printer_Registration_Date, registrationDateString);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugLog.Error(this, ex);
                    }
                    break;
                case PrinterType.Other:
                    break;
            }
            return description;
        }

        /// <summary>
        /// Gets the printer icon.
        /// </summary>
        /// <returns>The printer icon.</returns>
        private string GetPrinterIcon()
        {
            // Icon names are plain file-name strings for the view to resolve; Other and unlisted
            // types get an empty name.
            string iconName = "";
            switch (PrinterType)
            {
                case PrinterType.CP:
                    iconName = "ic_selectprinter_cp.png";
                    break;
                case PrinterType.CP1500:
                    iconName = "ic_selectprinter_cp2.png";
                    break;
                case PrinterType.QX10:
                    iconName = "ic_selectprinter_qx10.png";
                    break;
                case PrinterType.Other:
                    break;
            }
            return iconName;
        }

        /// <summary>
        /// Gets the printer selection.
        /// </summary>
        /// <returns><c>true</c>, if printer selection was gotten, <c>false</c> otherwise.</returns>
        /// <param name="currentPrinterType">Current printer type.</param>
        private bool GetPrinterSelection(PrinterType currentPrinterType)
        {
            // Maps the current printer type onto this item. CP1500 and QX10 items are selected
            // only for their own type, while both CP and Other items count as selected when the
            // current type is CP. For example, a QX10 item with current type CP1500 gives false,
            // and an Other item with current type CP gives true. Unlisted item types give false.
            bool HasSelected = false;
            switch (PrinterType)
            {
                case PrinterType.CP1500:
                    HasSelected = currentPrinterType == PrinterType.CP1500;
                    break;
                case PrinterType.QX10:
                    HasSelected = currentPrinterType == PrinterType.QX10;
                    break;
                case PrinterType.CP:
                case PrinterType.Other:
                    HasSelected = currentPrinterType == PrinterType.CP;
                    break;
            }
            return HasSelected;
        }

        private void TouchDownCommand()
        {
            // Touch-down does nothing while TouchEnabled is false, so no highlight appears.
            if (!TouchEnabled) 
                return;

            Highlighted = true;
        }

        private void TouchUpOutSideCommand()
        {
            Highlighted = false;
        }

        private void TouchUpInsideCommand()
        {
            // The highlight is cleared before SelectedAction runs. SelectedAction is used without
            // a null check, so it must be supplied in the constructor for a tap to work.
            Highlighted = false;

            if (SelectedAction.CanExecute(this))
                SelectedAction.Execute(this);
        }

        private string GetUseNewPrinterTitle()
        {
            // Only CP1500 and QX10 get a label; the default branch also covers any value not
            // listed, giving the empty string.
            string useNewPrinterTitle = "";
            switch (PrinterType)
            {
                case PrinterType.CP1500:
                    useNewPrinterTitle = LocalizeStrings.gl_Printer_New_CP1500;
                    break;
                case PrinterType.QX10:
                    useNewPrinterTitle = LocalizeStrings.gl_Printer_New_QX10;
                    break;
                case PrinterType.CP:
                case PrinterType.Other:
                default:
                    break;
            }
            return useNewPrinterTitle;
        }

        string GetRegistrationDateString(DateTime? registrationDateTime)
        {
            // A null value gives an empty string. Otherwise the short date comes first, then a
            // 24-hour time; for example, a local time of 14:05:09 gives the short date followed by
            // " 14:05:09".
            if (registrationDateTime == null)
                return string.Empty;
            //Display the date and time information too, placing the date first.
            return String.Format(
                string.Format("{0} {1:HH:mm:ss}", 
                registrationDateTime.Value.ToShortDateString(), 
                registrationDateTime.Value));
        }

        void OnUseNewPrinterTapped()
        {
            // Passes this item's PrinterType rather than the item itself, and nothing happens when
            // no command was supplied.
            UseNewPrinterSelectedAction?.Execute(PrinterType);
        }

        void PrinterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications from any sender other than a PrinterViewModel are ignored, and so are
            // property names not listed below.
            if (!(sender is PrinterViewModel printerViewModel))
                return;

            switch (e.PropertyName)
            {
                case nameof(PrinterViewModel.CurrentPrinterType):
                    {
                        // Selection follows CurrentPrinterType through GetPrinterSelection; the
                        // value passed to the constructor is replaced on the first such change.
                        IsSelected = GetPrinterSelection(printerViewModel.CurrentPrinterType);
                        break;
                    }
                case nameof(PrinterViewModel.CurrentQX10Printer):
                    {
                        // A null QX10 printer hides the "use new printer" entry for good, since
                        // nothing sets the flag back to true; a non-null printer leaves the flag
                        // unchanged.
                        if (printerViewModel.CurrentQX10Printer == null)
                        {
                            IsUseNewPrinterQX10Visible = false;
                            RaisePropertyChanged(nameof(IsUseNewPrinterVisible));
                        }

                        // Only the QX10 item refreshes its registration-date description; other
                        // items keep theirs.
                        if (PrinterType == PrinterType.QX10)
                            PrinterDescription = GetDescription();
                        
                        break;
                    }
                case nameof(PrinterViewModel.CurrentCP2ndGPrinter):
                    {
                        // The same rule applies to the CP1500 item, driven by
                        // CurrentCP2ndGPrinter.
                        if (printerViewModel.CurrentCP2ndGPrinter == null)
                        {
                            IsUseNewPrinterCP1500Visible = false;
                            RaisePropertyChanged(nameof(IsUseNewPrinterVisible));
                        }

                        if (PrinterType == PrinterType.CP1500)
                            PrinterDescription = GetDescription();
                        break;
                    }
            }
        }
        #endregion
    }
}
