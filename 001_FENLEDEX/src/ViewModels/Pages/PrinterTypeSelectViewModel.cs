/*
 * Drives a modal page where the user picks a printer type and, if needed, registers a new printer
 * over Wi-Fi. The constructor builds one item per available printer type, each with a select
 * command and a shared "new printer" command. Picking a type that already has a registered printer
 * switches to it and closes the page. Picking one without a printer pushes a quick start guide and
 * then a QR code reader; those pages come back through ReInitialize, which leads to QR or manual
 * registration and then SearchPrinterAsync, which joins the printer's Wi-Fi, searches for it,
 * registers it and logs analytics. The shared printer view model's CurrentPrinterType is set to
 * the chosen type before navigating, and is copied back from the data model whenever a flow is
 * cancelled or fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Permission;
using FENLEDEX.Models;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.ViewModels.Shared;
using FENLEDEX.Views.CustomDialog;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// Lets the user pick the current printer type and runs printer registration. Registration
    /// state is carried between pages in the private fields below, because each step ends by
    /// navigating away and resumes in ReInitialize.
    /// </summary>
    public class PrinterTypeSelectViewModel : ApplicationViewModelBase
    {
        /// <summary>
        /// Initialize keys. If the key is present with any value other than "1", the cancel button
        /// is removed.
        /// </summary>
        public const string InitializeParamIsVisibleCloseButtonKey = "IsVisibleCloseButton";
        public const string InitializeParamIsVisibleCloseButtonTrue = "1";
        public const string InitializeParamIsVisibleCloseButtonFalse = "0";

        /// <summary>
        /// ReInitialize values sent back by the QR code reader page. They pick between QR
        /// registration, manual entry, user cancel and scan timeout.
        /// </summary>
        public const string ReInitializeParamRegistTypeKey = "RegistType";
        public const string ReInitializeParamRegistTypeManual = "Manual";
        public const string ReInitializeParamRegistTypeQR = "QR";
        public const string ReInitializeParamRegistTypeCanceld = "Canceld";
        public const string ReInitializeParamRegistTypeScanTimeout = "ScanTimeout";

        /// <summary>
        /// Holds the raw scanned text. It must be present when RegistType is "QR".
        /// </summary>
        public const string ReInitializeParamQRCodeKey = "QRCode";

        /// <summary>
        /// Sent back by the quick start guide. Only "OK" goes on to the QR reader; any other value
        /// or a missing key restores the previous state.
        /// </summary>
        public const string ReInitializeParamCancelQuickStartResponseKey = "QuickStartResponse";
        public const string ReInitializeParamOKQuickStart = "OK";
        public const string ReInitializeParamCancelQuickStart = "Cancel";

        /// <summary>
        /// Names the page that returned here. ReInitialize reads it with the indexer, so a
        /// dictionary without this key throws.
        /// </summary>
        public const string ReInitializeParamSourcePageKey = "SourcePage";
        public const string ReInitializeParamSourcePageQuickStartGuide = "QuickStartGuide";
        public const string ReInitializeParamSourcePageQRCodeReader = "QRCodeReader";

        private IEnumerable<PrinterTypeItemViewModel> _printerTypeItems;
        public IEnumerable<PrinterTypeItemViewModel> PrinterTypeItems
        {
            get
            {
                return _printerTypeItems;
            }
            set
            {
                SetProperty(ref _printerTypeItems, value);
            }
        }
        
        /// <summary>
        /// Timer interval in milliseconds for System.Timers.Timer. After 10 seconds of searching,
        /// PrinterService.CancelSearch is called.
        /// </summary>
        private readonly int PrinterSearchInterval = 10000;
        /// <summary>
        /// Stops DoBack from running again while its PopModalAsync is still pending, for example
        /// after a double tap.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Backs CanExecuteSelectPrinter. It is set when a select command starts and cleared by
        /// OnAppearing, by the exception handlers and by
        /// RestoreUiStatusForCancelQRCodeScreenTransition.
        /// </summary>
        private bool _executingSelectPrinter;
        /// <summary>
        /// The type being selected or registered. The guide, the reader push, QR parsing, manual ID
        /// checks and the Wi-Fi search all read it.
        /// </summary>
        private PrinterTypeConstans.PrinterType _selectingPrinterType;
        /// <summary>
        /// Either "QR" or "Manual". It is sent as the connect type in the connect analytics event.
        /// </summary>
        private string _connectType;

        /// <summary>
        /// True while a registration flow is in progress. Both the hardware back button and DoBack
        /// do nothing while it is set.
        /// </summary>
        private bool _isDisableBack;

        public PrinterTypeSelectViewModel()
        {
            // The cancel button closes the page through DoBack. Initialize may remove it.
            LeftBarButtonItem  = new BarButtonItem
            {
                TitleText = LocalizeStrings.gl_Cancel,
                Click = DoBack
            };

            var availablePrinterTypes = PrinterService.Instance.AvailablePrinterTypes;

            var printerTypeItems = new List<PrinterTypeItemViewModel>();

            // With no printer type chosen yet, the back button is hidden. OnBackButtonPressed also
            // swallows hardware back presses in this state, so the user has to pick a type.
            if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.NONE)
            {
                IsHideLeftBackButton = true;
            }


            foreach (var printerType in availablePrinterTypes)
            {
                // Marks the item for the type that is current right now.
                var selected = (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == printerType);
                DelegateCommandBase<PrinterTypeItemViewModel> selectCommand = null;
                // PP20 only switches type, so it uses a synchronous command. CP1500 and QX10 may
                // navigate to the guide, so they use async commands. Any other type gets a null
                // select command.
                switch (printerType)
                {
                    case PrinterTypeConstans.PrinterType.PP20:
                        selectCommand = new DelegateCommand<PrinterTypeItemViewModel>(ToCPSelectCommand, CanExecuteSelectPrinter);
                        break;
                    case PrinterTypeConstans.PrinterType.CP1500:
                        selectCommand = new AsyncDelegateCommand<PrinterTypeItemViewModel>(ToCP1500SelectCommand, CanExecuteSelectPrinter);
                        break;
                    case PrinterTypeConstans.PrinterType.QX10:
                        selectCommand = new AsyncDelegateCommand<PrinterTypeItemViewModel>(ToQX10SelectCommand, CanExecuteSelectPrinter);
                        break;
                    default:
                        break;
                }

                // Every item gets its own command instance, but all of them call
                // OnChangeNewPrinterTapped with a printer type argument.
                var newPrinterCommand = new AsyncDelegateCommand<PrinterTypeConstans.PrinterType>(OnChangeNewPrinterTapped);
                // Whether a QX10 and a second-generation CP printer are already registered. These
                // are read again on every loop pass but give the same values for each item. They
                // are a snapshot taken at construction and do not change when a printer is
                // registered later.
                var qrPrinterExists = (ApplicationCurrentViewModel.PrinterViewModel.CurrentQX10Printer != null) ? true : false;
                var cp2ndPrinterExists = (ApplicationCurrentViewModel.PrinterViewModel.CurrentCP2ndGPrinter != null) ? true : false;
                var switchPrinterStatus = (qrPrinterExists, cp2ndPrinterExists);
                printerTypeItems.Add(new PrinterTypeItemViewModel(printerType, selected, selectCommand, newPrinterCommand, switchPrinterStatus));
            }
            // Assigned once after the loop, so SetProperty raises a single change notification.
            PrinterTypeItems = printerTypeItems;
        }

        /// <summary>
        /// Expects a Dictionary&lt;string, string&gt;; any other non-null type makes the cast
        /// throw. Example: { "IsVisibleCloseButton": "0" } sets LeftBarButtonItem to null. A null
        /// param or a missing key keeps the cancel button.
        /// </summary>
        public override void Initialize(object param)
        {
            base.Initialize(param);
            if (param == null)
            {
                return;
            }
            Dictionary<string, string> args = (Dictionary<string, string>)param;
            if (!(args.ContainsKey(InitializeParamIsVisibleCloseButtonKey)))
            {
                return;
            }
            if (args?[InitializeParamIsVisibleCloseButtonKey] != InitializeParamIsVisibleCloseButtonTrue)
            {
                LeftBarButtonItem = null;
            }
        }

        /// <summary>
        /// Runs when a pushed page returns here, and resumes the flow that page interrupted. The
        /// source page decides whether the guide's answer or the reader's result is handled.
        /// </summary>
        public override void ReInitialize(object param)
        {
            base.ReInitialize(param);
            if (param == null)
            {
                return;
            }

            Dictionary<string, string> args = (Dictionary<string, string>)param;
            // The indexer throws if the key is absent. The null check only catches a key that is
            // present with a null value.
            var sourcePage = args[ReInitializeParamSourcePageKey];
            if (sourcePage == null)
            {
                return;
            }
            switch (sourcePage)
            {
                case ReInitializeParamSourcePageQuickStartGuide:
                    // On OK, the setting hint and the permission checks are queued on the main
                    // thread before the reader is pushed. This mirrors OnChangeNewPrinterTapped
                    // without the type-specific start alert.
                    if (args.ContainsKey(ReInitializeParamCancelQuickStartResponseKey) && args[ReInitializeParamCancelQuickStartResponseKey] == ReInitializeParamOKQuickStart)
                    {
                        Device.BeginInvokeOnMainThread(async () => {
                            await ShowDeviceSettingMessage();
                            await ShowQRReadView();
                        });
                    }
                    else
                    {
                        RestoreUiStatusForCancelQRCodeScreenTransition();
                    }
                    break;
                case ReInitializeParamSourcePageQRCodeReader:
                    // When the source is the reader, RegistType must be present, or the indexer
                    // throws.
                    switch (args[ReInitializeParamRegistTypeKey])
                    {
                        case ReInitializeParamRegistTypeQR: QRCodeRegist(args[ReInitializeParamQRCodeKey]); break;
                        case ReInitializeParamRegistTypeManual:ManualRegist(); break;
                        // The user left the reader. The tentative type is replaced by the stored
                        // one and back is allowed again.
                        case ReInitializeParamRegistTypeCanceld:
                            {
                                ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
                                _isDisableBack = false;
                            }
                            break;
                        case ReInitializeParamRegistTypeScanTimeout:
                            {
                                // The alert is only queued here. The state reset below runs first,
                                // before the alert is shown.
                                Device.BeginInvokeOnMainThread(async () => {
                                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Retry_QR, LocalizeStrings.gl_OK);
                                });
                                ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
                                _isDisableBack = false;
                            }
                            break;
                        default:
                            _isDisableBack = false;
                            break;
                    }
                    break;
                default:
                    _isDisableBack = false;
                    break;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Turns the select commands back on each time the page shows, including on return from
            // the guide or reader.
            _executingSelectPrinter = false;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true swallows the press. This happens while a popup is showing, while no
        /// printer type has been chosen yet, or during registration. In every other case the
        /// decision is left to the base class.
        /// </summary>
        public override bool? OnBackButtonPressed()
        {
            if (NavigationService.Instance.IsDisplayingPopup)
            {
                return true;
            }
            if (IsHideLeftBackButton)
            {
                return true;
            }
            if (_isDisableBack)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// async void because it is used as the bar button's Click handler and is also called
        /// without awaiting from the select commands. It returns early during registration or while
        /// a previous pop is still pending.
        /// </summary>
        private async void DoBack()
        {
            if (_isDisableBack)
            {
                return;
            }

            if (_isRunning)
            {
                return;
            }
            _isRunning = true;

            var useDoubeClickDecive = false;

            // Only on Android is true passed as the second argument to PopModalAsync.
            if (Device.RuntimePlatform == Device.Android)
            {
                useDoubeClickDecive = true;
            }

            await PopModalAsync(null, useDoubeClickDecive);
            // Logged after the modal is popped, so the event records whatever type is current at
            // that point.
            SendLogAnalystPrinterSelect();
            _isRunning = false;
        }

        /// <summary>
        /// Ignores the item. It only reports whether a selection is already in progress.
        /// </summary>
        private bool CanExecuteSelectPrinter(PrinterTypeItemViewModel viewModel)
        {
            return !_executingSelectPrinter;
        }

        /// <summary>
        /// If no QX10 is registered yet, the type is set tentatively, back is blocked, and the
        /// quick start guide is pushed with the type. The guide's answer comes back through
        /// ReInitialize. If a QX10 already exists, the current type is switched and the page
        /// closes.
        /// </summary>
        private async Task ToQX10SelectCommand(PrinterTypeItemViewModel printerTypeItem)
        {
            _selectingPrinterType = PrinterTypeConstans.PrinterType.QX10;
            _executingSelectPrinter = true;
            try
            {
                if(ApplicationCurrentViewModel.PrinterViewModel.CurrentQX10Printer == null)
                {
                    _isDisableBack = true;
                    ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = PrinterTypeConstans.PrinterType.QX10;
                    await NavigationService.Instance.PushModalAsync<QuickStartGuideViewModel>(_selectingPrinterType);
                }
                else
                {
                    PrinterService.Instance.SwitchCurrentPrinterType(PrinterTypeConstans.PrinterType.QX10);
                    DoBack();
                }
            }catch(Exception)
            {
                _executingSelectPrinter = false;
                _isDisableBack = false;
            }
        }

        /// <summary>
        /// PP20 needs no registration step. It switches the type and closes the page right away.
        /// </summary>
        private void ToCPSelectCommand(PrinterTypeItemViewModel printerTypeItem)
        {
            _selectingPrinterType = PrinterTypeConstans.PrinterType.PP20;
            _executingSelectPrinter = true;
            try
            {
                PrinterService.Instance.SwitchCurrentPrinterType(PrinterTypeConstans.PrinterType.PP20);
                DoBack();
            }
            catch (Exception)
            {
                _executingSelectPrinter = false;
                _isDisableBack = false;
            }
        }

        /// <summary>
        /// Same flow as ToQX10SelectCommand, but it tests for a registered second-generation CP
        /// printer and passes CP1500 to the guide.
        /// </summary>
        private async Task ToCP1500SelectCommand(PrinterTypeItemViewModel printerTypeItem)
        {
            _selectingPrinterType = PrinterTypeConstans.PrinterType.CP1500;
            _executingSelectPrinter = true;
            try
            {
                if (ApplicationCurrentViewModel.PrinterViewModel.CurrentCP2ndGPrinter == null)
                {
                    _isDisableBack = true;
                    ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = PrinterTypeConstans.PrinterType.CP1500;
                    await NavigationService.Instance.PushModalAsync<QuickStartGuideViewModel>(_selectingPrinterType);
                }
                else
                {
                    PrinterService.Instance.SwitchCurrentPrinterType(PrinterTypeConstans.PrinterType.CP1500);
                    DoBack();
                }
            }
            catch (Exception)
            {
                _executingSelectPrinter = false;
                _isDisableBack = false;
            }
        }

        /// <summary>
        /// Starts registering another printer of the given type without the quick start guide. It
        /// does not set _executingSelectPrinter or a tentative CurrentPrinterType. A later restore
        /// still copies the stored type back.
        /// </summary>
        private async Task OnChangeNewPrinterTapped(PrinterTypeConstans.PrinterType printerType)
        {
            _selectingPrinterType = printerType;
            _isDisableBack = true;
            await ShowDeviceSettingMessage();
            // Only QX10 and CP1500 get a start alert. Other types go straight to the permission
            // checks.
            switch (_selectingPrinterType)
            {
                case PrinterTypeConstans.PrinterType.QX10: await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_QR_Read_Start_QX10, LocalizeStrings.gl_OK); break;
                case PrinterTypeConstans.PrinterType.CP1500: await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_QR_Read_Start_CP2ndG, LocalizeStrings.gl_OK); break;
            }
            await ShowQRReadView();
        }

        /// <summary>
        /// iOS uses a single hint text. On Android, the text depends on whether precise location
        /// can be used, which picks between two Android variants.
        /// </summary>
        private async Task ShowDeviceSettingMessage()
        {
            var message = LocalizeStrings.gl_QR_Device_Setting_iOS;
            if (Device.RuntimePlatform == Device.Android)
            {
                var platformUtil = DependencyService.Get<IPermissions>();
                var supportScanWifi = platformUtil.IsPossibleUsePreciseLocation();
                message = supportScanWifi ? LocalizeStrings.gl_QR_Device_Setting_Android12 : LocalizeStrings.gl_QR_Device_Setting_Android;
            }
            await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);
        }

        /// <summary>
        /// The camera is needed on every platform; Wi-Fi access is asked for only on Android, and
        /// only after the camera is granted. If either is refused, the reader is not pushed and the
        /// state is restored.
        /// </summary>
        private async Task ShowQRReadView()
        {
            var result = await UIUtils.AccessCamera();
            if (result && Device.RuntimePlatform == Device.Android)
            {
                result = await UIUtils.AccessWifi();
            }
            if (result)
            {
                PushQRCodeReaderView();
            }
            else
            {
                RestoreUiStatusForCancelQRCodeScreenTransition();
            }
        }

        /// <summary>
        /// Returns at once without waiting for the push. The push is marshalled back to the main
        /// thread and reads _selectingPrinterType when it actually runs.
        /// </summary>
        private void PushQRCodeReaderView()
        {
            Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await NavigationService.Instance.PushAsync<QRCodeReaderViewModel>(_selectingPrinterType);
                });
            });
        }

        /// <summary>
        /// Runs on the main thread. It turns the scanned text into Wi-Fi settings for the selected
        /// type and rejects a null result or an unsupported WPA3 network. Otherwise it searches,
        /// and then either finishes registration or restores the earlier type.
        /// </summary>
        private void QRCodeRegist(string qrCode)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _connectType = ReInitializeParamRegistTypeQR;
                var typeBack = false;
                var network = new Network();
                // A null result means the text could not be read as settings for
                // _selectingPrinterType. That shows the invalid-QR alert.
                var wifiSettings = QRCodeUtil.GenerateWifiSettingsFromQRCode(_selectingPrinterType, qrCode);
                if (wifiSettings == null)
                {
                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Invalid_QR, LocalizeStrings.gl_OK);
                    typeBack = true;
                }
                else if (wifiSettings.SecurityType == SecurityType.WPA3 && !network.IsSupportedWPA3())
                {
                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unsupported_WPA3, LocalizeStrings.gl_OK);
                    typeBack = true;
                }
                else
                {
                    var searchResult = await SearchPrinterAsync(wifiSettings);
                    switch (searchResult)
                    {
                        // On success the new type becomes current, a type-specific done message is
                        // shown, and the selection is logged. Back is then re-enabled before
                        // OnBack closes the page.
                        case SearchResultType.Found:
                            {
                                PrinterService.Instance.SwitchCurrentPrinterType(_selectingPrinterType);
                                if (_selectingPrinterType == PrinterTypeConstans.PrinterType.QX10)
                                {
                                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Printer_Regist_Done_QX10, LocalizeStrings.gl_OK);
                                }
                                else
                                {
                                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Printer_Regist_Done_CP2ndG, LocalizeStrings.gl_OK);
                                }
                                SendLogAnalystPrinterSelect();
                                _isDisableBack = false;
                                OnBack(null, true);
                            }
                            break;
                        case SearchResultType.NotFound:
                            {
                                // The message depends on printer type and platform. For example, a
                                // QX10 on Android where precise location is usable gets
                                // ms_QR_Connect_Error_QX10_Android12, and a CP1500 on iOS gets
                                // ms_QR_Connect_Error_CP2ndG_iOS.
                                var platformUtil = DependencyService.Get<IPermissions>();
                                var supportScanWifi = platformUtil.IsPossibleUsePreciseLocation();
                                string message;
                                if (_selectingPrinterType == PrinterTypeConstans.PrinterType.QX10)
                                {
                                    message = LocalizeStrings.ms_QR_Connect_Error_QX10_iOS;
                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        message = supportScanWifi ? LocalizeStrings.ms_QR_Connect_Error_QX10_Android12 : LocalizeStrings.ms_QR_Connect_Error_QX10_Android;
                                    }
                                }
                                else
                                {
                                    message = LocalizeStrings.ms_QR_Connect_Error_CP2ndG_iOS;
                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        message = supportScanWifi ? LocalizeStrings.ms_QR_Connect_Error_CP2ndG_Android12 : LocalizeStrings.ms_QR_Connect_Error_CP2ndG_Android;
                                    }
                                }

                                await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);
                                typeBack = true;
                            }
                            break;
                        case SearchResultType.Canceled:
                            {
                                typeBack = true;
                            }
                            break;
                        case SearchResultType.LocalNetworkDenied:
                            {
                                await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
                                typeBack = true;
                            }
                            break;
                    }
                }
                // Set on every path except success. It puts back the stored type and lets the user
                // leave, but leaves _executingSelectPrinter for OnAppearing.
                if (typeBack)
                {
                    ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
                    _isDisableBack = false;
                }
            });
        }

        /// <summary>
        /// Shows the manual input dialog on the main thread and retries by calling itself. NotFound
        /// and LocalNetworkDenied reopen the dialog without setting typeBack. So back stays blocked
        /// until the user cancels the dialog, the search is cancelled, WPA3 is rejected, or a
        /// printer is found.
        /// </summary>
        private void ManualRegist()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _connectType = ReInitializeParamRegistTypeManual;
                var typeBack = false;
                // The dialog result is cast with as, and then its Result flag decides between
                // going on and cancelling.
                var result = await NavigationService.Instance.DisplayDialogAsync<ManualInputDialog>(_selectingPrinterType, true);
                var manualInputResult = result as ManualInputResult;
                if (manualInputResult.Result)
                {
                    var searchResult = SearchResultType.NotFound;
                    var wifiSettings = new WifiSettings();
                    var network = new Network();
                    if (manualInputResult.IsUseWPA3 && !(network.IsSupportedWPA3()))
                    {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unsupported_WPA3, LocalizeStrings.gl_OK);
                        typeBack = true;
                    }
                    else
                    {
                        // If the ID fails the check, searchResult keeps its NotFound default. The
                        // error alert is shown and the dialog reopens without any Wi-Fi attempt.
                        if (QRCodeUtil.CheckId(_selectingPrinterType, manualInputResult.Id))
                        {
                            wifiSettings.SsidName = QRCodeUtil.GenerateSsidFromId(_selectingPrinterType, manualInputResult.Id);
                            // An empty password falls back to the ID itself. For example, an ID
                            // with no password entered is used as both the source of the SSID and
                            // the password.
                            if (string.IsNullOrEmpty(manualInputResult.Password))
                            {
                                wifiSettings.Password = manualInputResult.Id;
                            }
                            else
                            {
                                wifiSettings.Password = manualInputResult.Password;
                            }
                            // Manual entry produces only WPA3 or no security, depending on the
                            // dialog's WPA3 switch.
                            wifiSettings.SecurityType = (manualInputResult.IsUseWPA3) ? SecurityType.WPA3 : SecurityType.SecurityNone;
                            searchResult = await SearchPrinterAsync(wifiSettings);
                        }
                        switch (searchResult)
                        {
                            case SearchResultType.Found:
                                {
                                    PrinterService.Instance.SwitchCurrentPrinterType(_selectingPrinterType);
                                    if (_selectingPrinterType == PrinterTypeConstans.PrinterType.QX10)
                                    {
                                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Printer_Regist_Done_QX10, LocalizeStrings.gl_OK);
                                    }
                                    else
                                    {
                                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Printer_Regist_Done_CP2ndG, LocalizeStrings.gl_OK);
                                    }
                                    SendLogAnalystPrinterSelect();
                                    _isDisableBack = false;
                                    OnBack(null, true);
                                }
                                break;
                            case SearchResultType.NotFound:
                                {
                                    var message = LocalizeStrings.ms_Manual_Connect_Error_iOS;
                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        var platformUtil = DependencyService.Get<IPermissions>();
                                        var supportScanWifi = platformUtil.IsPossibleUsePreciseLocation();
                                        message = supportScanWifi ? LocalizeStrings.ms_Manual_Connect_Error_Android12 : LocalizeStrings.ms_Manual_Connect_Error_Android;
                                    }
                                    await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);
                                    ManualRegist();
                                }
                                break;
                            case SearchResultType.Canceled:
                                {
                                    typeBack = true;
                                }
                                break;
                            case SearchResultType.LocalNetworkDenied:
                                {
                                    await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
                                    ManualRegist();
                                }
                                break;
                        }
                    }
                }
                else
                {
                    typeBack = true;
                }
                if (typeBack)
                {
                    ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
                    _isDisableBack = false;
                }
            });
        }

        /// <summary>
        /// Shows a confirmation alert, checks Wi-Fi access on Android, and then connects and
        /// searches on a background task under a progress dialog. The result is written by the
        /// background code and the search callback, and read after the task is awaited.
        /// </summary>
        private async Task<SearchResultType> SearchPrinterAsync(WifiSettings wifiSettings)
        {
            // Copied to a local so the search and its callback use the type that was fixed when
            // the search started.
            var searchPrinterType = _selectingPrinterType;
            var searchResult = SearchResultType.NotFound;
            var connectResult = ConnectToWifiResultType.Faild;
            var network = new Network();

            // Starts with the QX10 registration text. That text stays for iOS and for types other
            // than QX10 and CP1500.
            var message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_QX10;
            switch (_selectingPrinterType)
            {
                case PrinterTypeConstans.PrinterType.QX10:
                    // On Android, the text depends on Wi-Fi state: Wi-Fi on gives the plain text,
                    // off but auto-enable possible gives the WiFi variant, and otherwise the
                    // request variant.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (network.IsEnableWifi())
                        {
                            message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_QX10;
                        }
                        else
                        {
                            if (network.IsAutoEnableWifi())
                            {
                                message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_WiFi_QX10;
                            }
                            else
                            {
                                message = LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi_Register_QX10;
                            }
                        }
                    }
                    break;
                case PrinterTypeConstans.PrinterType.CP1500:
                    message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_CP2ndG;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (network.IsEnableWifi())
                        {
                            message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_CP2ndG;
                        }
                        else
                        {
                            if (network.IsAutoEnableWifi())
                            {
                                message = LocalizeStrings.ms_Confirm_Connect_Printer_Regist_WiFi_CP2ndG;
                            }
                            else
                            {
                                message = LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi_Register_CP2ndG;
                            }
                        }
                    }
                    break;
            }
            await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);

            // If Wi-Fi access is refused on Android, the method returns NotFound before the
            // progress dialog is shown.
            if (Device.RuntimePlatform == Device.Android)
            {
                var resultWifi = await UIUtils.AccessWifi();
                if (!(resultWifi))
                {
                    return SearchResultType.NotFound;
                }
            }

            await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Connect_Printer);

            await Task.Run(async () =>
            {
                // If NeedsConnect is false, no connection is attempted and the case is treated as
                // a successful connect.
                if (network.NeedsConnect(wifiSettings.SsidName))
                {
                    connectResult = await network.ConnectToWifiAsync(wifiSettings.SsidName, wifiSettings.Password, wifiSettings.SecurityType);
                }
                else
                {
                    connectResult = ConnectToWifiResultType.Success;
                }
                switch (connectResult)
                {
                    case ConnectToWifiResultType.Success:
                        // Network traffic is sent over Wi-Fi only while the search runs. Priority
                        // is set back to default and the printer SSID is dropped afterwards,
                        // whether or not a printer was found.
                        await network.SetNetworkPriorityToWifi();
                        var ipAddress = network.GetHostIpAddress();
                        if (network.RequestLocalNetworkPermission(ipAddress))
                        {
                            // search printer
                            var searchTimer = new Timer(PrinterSearchInterval);
                            searchTimer.Elapsed += (sender, e) => 
                            {
                                PrinterService.Instance.CancelSearch();
                            };
                            searchTimer.Start();

                            // The callback runs once a printer is found. It stores the Wi-Fi
                            // credentials and the UTC registration time on it, registers it, and
                            // flags a firmware update check. It then cancels the search so
                            // SearchAsync completes without waiting for the timer.
                            await PrinterService.Instance.SearchAsync(searchPrinterType, FENLEDEX.Constants.PrinterConstants.PrinterIPAddress, (printer) =>
                            {
                                searchResult = SearchResultType.Found;
                                printer.Ssid = wifiSettings.SsidName;
                                printer.Password = wifiSettings.Password;
                                printer.SecurityType = wifiSettings.SecurityType;
                                printer.RegistrationDate = DateTime.UtcNow;
                                PrinterService.Instance.RegisterPrinter(printer);
                                PrinterService.Instance.NeedsFirmUpdateCheck = true;
                                PrinterService.Instance.CancelSearch();
                                SendLogAnalystConnectInfo();
                            });
                            searchTimer.Stop();
                            searchTimer.Dispose();
                            searchTimer = null;
                        }
                        else
                        {
                            // Connecting worked but local network permission for the host address
                            // was refused. Only this path returns LocalNetworkDenied.
                            searchResult = SearchResultType.LocalNetworkDenied;
                        }
                        await network.SetNetworkPriorityToDefault();
                        network.DisconnectFromWifi(wifiSettings.SsidName);
                        break;
                    case ConnectToWifiResultType.Canceled:
                        searchResult = SearchResultType.Canceled;
                        break;
                    // A connect result of LocalNetworkDenied, like a plain failure, counts as a
                    // Wi-Fi failure and is reported as NotFound.
                    case ConnectToWifiResultType.LocalNetworkDenied:
                    default:
                        AnalystLogger.WiFi_Failure++;
                        searchResult = SearchResultType.NotFound;
                        break;
                }
            });

            // Dismissed on every path after the background task. The Android early return never
            // showed it.
            await NavigationService.Instance.DissmissProgressDialog();
            return searchResult;
        }

        /// <summary>
        /// Records the printer type that is current when called, both after DoBack pops and after
        /// successful registration.
        /// </summary>
        private void SendLogAnalystPrinterSelect()
        {
            //48 Analytics Logger Code Start

            AnalystLogger.SendLogAnalystPrinterSelect(ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);

            //48 Analytics Logger Code End
        }

        /// <summary>
        /// Called from the search callback right after RegisterPrinter. It reads the firmware
        /// version of the current QX10 or second-generation CP printer, chosen by the shared view
        /// model's CurrentPrinterType. Other types log an empty version.
        /// </summary>
        private void SendLogAnalystConnectInfo()
        {
            //48 Analytics Logger Code Start

            string firm_ver;
            if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.QX10)
            {
                firm_ver = PrinterManager.Instance.CurrentQX10Printer.IntFirmVersion;
            }else if(ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.CP1500)
            {
                firm_ver = PrinterManager.Instance.CurrentCP2ndGPrinter.IntFirmVersion;
            }
            else
            {
                firm_ver = string.Empty;
            }

            var logData = new Dictionary<string, object>
            {
                { "str_connect_type", _connectType },
                { "num_connect_failure", AnalystLogger.WiFi_Failure },
                { "str_firm_ver", firm_ver }
            };
            AnalystLogger.LogEvent("fenledex_printer_connect", logData);
            // The counter is reset after logging, so each connect event reports the Wi-Fi failures
            // since the previous successful connect.
            AnalystLogger.WiFi_Failure = 0;

            //48 Analytics Logger Code End
        }

        /// <summary>
        /// Undoes a tentative selection. It restores the stored printer type, allows back, and
        /// turns the select commands on again.
        /// </summary>
        private void RestoreUiStatusForCancelQRCodeScreenTransition()
        {
            ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            _isDisableBack = false;
            _executingSelectPrinter = false;
        }

        /// <summary>
        /// Outcome of SearchPrinterAsync. NotFound covers connect failures, refused Wi-Fi access,
        /// invalid manual IDs and a search that timed out.
        /// </summary>
        private enum SearchResultType
        {
            Found,
            NotFound,
            Canceled,
            LocalNetworkDenied
        }
    }
}
