/*
 * Builds the list of manual topics for the printer type currently selected in
 * ApplicationCurrentViewModel, and sends a tapped topic either to a walkthrough page or to an
 * external web manual. The constructor fills CellItems from that printer type. OnSelectedItem
 * reads the type again to map the tapped cell's Id to a destination, so the Ids in both switches
 * must stay aligned. Initialize decides whether the add-to-voice-interaction button shows, and
 * when the voice-interaction flag is passed it swaps the back button for a close button. Each tap
 * that gets past the page check ends with an analytics event built from the printer type and cell
 * Id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.CellItem;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Pages.Information;
using Xamarin.Essentials;

namespace FENLEDEX.ViewModels.Pages.Information
{
    public class PrinterManualViewModel : ApplicationViewModelBase
    {
        /// <summary>
        /// Key looked up in the dictionary passed to Initialize; its value is unboxed straight to
        /// bool, so callers must store a bool under it.
        /// </summary>
        public const string InitializeParamExecuteVoiceInteractionKey = "ExecuteVoiceInteraction";

        /*************************************************************/
        // Private Field
        private IEnumerable<CellItem> _cellItems = null;
        /// <summary>
        /// Created on first access to CellTappedCommand and cached, so every binding gets the same
        /// command instance.
        /// </summary>
        private ICommand _cellTappedCommand;
        private bool _isVisibleAddToVoiceInteractionButton = false;
        /// <summary>
        /// Static, so it is resolved once for the type rather than per view model; only
        /// OpenWebManual reads it, and only for SelphyCP1500.
        /// </summary>
        private static readonly string WebManuelURL_CP1500 = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_MANUAL_CP1500_URL", @"https://manual.example/P001/");
        /// <summary>
        /// Assigned in Initialize only when a parameter dictionary is given; otherwise it keeps its
        /// current value, which is false on a new instance.
        /// </summary>
        private bool _isExecuteVoiceInteraction = false;

        /*************************************************************/
        // Binding Property
        public IEnumerable<CellItem> CellItems
        {
            get => _cellItems;
            set => this.SetProperty(ref _cellItems, value);
        }

        public ICommand CellTappedCommand =>
            _cellTappedCommand ?? (_cellTappedCommand = new AsyncDelegateCommand<CellItem>(this.OnSelectedItem));

        public bool IsVisibleAddToVoiceInteractionButton
        {
            get => _isVisibleAddToVoiceInteractionButton;
            set => this.SetProperty(ref _isVisibleAddToVoiceInteractionButton, value);
        }

        /*************************************************************/
        // Constructor
        public PrinterManualViewModel()
        {
            Title = LocalizeStrings.gl_Printer_Manual_Title;
            // Each case builds four cells with Ids 0 to 3, which OnSelectedItem maps to
            // destinations; printer types not listed here leave CellItems null.
            switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType)
            {
                case PrinterTypeConstans.PrinterType.Zoemini2:
                    CellItems = new List<CellItem>
                    {
                        new CellItem {Id = 0, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_QX10_Paper},
                        new CellItem {Id = 1, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_QX10_Ink},
                        new CellItem {Id = 2, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_QX10_Print},
                        new CellItem {Id = 3, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_QX10_Charge},
                    };
                    break;
                // The cell with Id 3 uses the external-link cell type because OnSelectedItem opens
                // a browser for it instead of pushing a page.
                case PrinterTypeConstans.PrinterType.SelphyCP1500:
                    CellItems = new List<CellItem>
                    {
                        new CellItem {Id = 0, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_CP1500_Ink},
                        new CellItem {Id = 1, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_CP1500_Paper},
                        new CellItem {Id = 2, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Manual_CP1500_RegisterOtherSP},
                        new CellItem {Id = 3, Type = CellItem.CellType.TextDisclosureExternalLinkCell, Title = LocalizeStrings.gl_Manual_Web_Manual},
                    };
                    break;
            }
        }

        /*************************************************************/
        // ViewModel Lifecycle
        public override void Initialize(object param)
        {
            base.Initialize(param);
            if (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.SelphyCP1500)
            {
                // Writes the backing field directly, so no SetProperty change notification is
                // raised for this value here.
                _isVisibleAddToVoiceInteractionButton = true;
            }
            else
            {
                _isVisibleAddToVoiceInteractionButton = false;
            }

            // With a null param the voice-interaction field and bar buttons stay as they were, but
            // the button visibility above has already been set.
            if (param == null)
            {
                return;
            }

            // The cast requires a Dictionary<string, object>; a missing key yields false, while a
            // value of true under the key switches the page into close-button mode.
            var initializeParams = (Dictionary<string, object>) param;
            _isExecuteVoiceInteraction = initializeParams.ContainsKey(InitializeParamExecuteVoiceInteractionKey) &&
                                         (bool) initializeParams[InitializeParamExecuteVoiceInteractionKey];
            if (_isExecuteVoiceInteraction)
            {
                // The back button is hidden and a Close bar item is added, so in this mode the
                // page is left through OnCloseButtonTapped.
                IsHideLeftBackButton = true;
                RightBarButtonItem = new BarButtonItem()
                {
                    Icon = BarButtonItem.IconType.Close,
                    Click = OnCloseButtonTapped
                };
            }
        }

        /*************************************************************/
        // Private Function
        private async Task OnSelectedItem(CellItem item)
        {
            // Ignores the tap when another page is on top, for example a second tap arriving after
            // a walkthrough page has already been pushed.
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(PrinterManualPage))
            {
                return;
            }

            PrinterTypeConstans.PrinterType printerType =
                this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
            // Example: for SelphyCP1500, the cell with Id 2 pushes the walkthrough with Mode
            // "Manual_CP1500_QR", and Id 3 opens the web manual; an unmatched Id navigates nowhere
            // but still reaches the analytics call.
            switch (printerType)
            {
                case PrinterTypeConstans.PrinterType.Zoemini2:
                {
                    switch (item.Id)
                    {
                        case 0:
                            await ToManualPage("Manual_QX10_Paper");
                            break;
                        case 1:
                            await ToManualPage("Manual_QX10_Ink");
                            break;
                        case 2:
                            await ToManualPage("Manual_QX10_Print");
                            break;
                        case 3:
                            await ToManualPage("Manual_QX10_Charge");
                            break;
                    }

                    break;
                }
                case PrinterTypeConstans.PrinterType.SelphyCP1500:
                {
                    switch (item.Id)
                    {
                        case 0:
                            await ToManualPage("Manual_CP1500_Ink");
                            break;
                        case 1:
                            await ToManualPage("Manual_CP1500_Paper");
                            break;
                        case 2:
                            await ToManualPage("Manual_CP1500_QR");
                            break;
                        case 3:
                            await OpenWebManual(printerType);
                            break;
                    }

                    break;
                }
            }

            // Runs after the navigation has been awaited, and for every Id, including unmatched
            // ones; SendLogAnalystManual itself drops the event when no name comes back.
            SendLogAnalystManual(printerType, item.Id);
        }

        /// <summary>
        /// The key reaches WalkThroughViewModel as the "Mode" entry of a string dictionary given to
        /// PushAsync.
        /// </summary>
        private async Task ToManualPage(string pageParam)
        {
            Dictionary<string, string> param = new Dictionary<string, string>()
            {
                {"Mode", pageParam}
            };
            await NavigationService.Instance.PushAsync<WalkThroughViewModel>(param, true);
        }

        private async Task OpenWebManual(PrinterTypeConstans.PrinterType printerType)
        {
            // Starts empty, so printer types without a web manual return early instead of
            // launching the browser.
            string webUrl = string.Empty;
            switch (printerType)
            {
                case PrinterTypeConstans.PrinterType.SelphyCP1500 :
                {
                    webUrl = WebManuelURL_CP1500;
                    break;
                }
            }

            if (string.IsNullOrEmpty(webUrl))
            {
                return;
            }

            // Any exception from opening the external browser is logged and then shown as an alert
            // about a missing web browser, so the tap does not end in an unhandled exception.
            try
            {
                await Browser.OpenAsync(webUrl, BrowserLaunchMode.External);
            }
            catch (Exception exception)
            {
                DebugLog.Error(this, exception);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_No_Available_Web_Browser,
                    LocalizeStrings.gl_OK);
            }
        }

        private void SendLogAnalystManual(PrinterTypeConstans.PrinterType printerType, int id)
        {
            // The printer type and cell Id are mapped to a manual name; a null or empty result
            // means no event is sent for this tap.
            string manualString = AnalystLogger.ManualSelectString(printerType, id);
            if (string.IsNullOrEmpty(manualString))
            {
                return;
            }

            Dictionary<string, object> logParams = new Dictionary<string, object>()
            {
                {"str_manual", manualString}
            };
            // Sends one event whose only parameter is the manual name under "str_manual".
            AnalystLogger.LogEvent("fenledex_manual_select", logParams);
        }

        /*
         * OnCloseButtonTapped() -- 右上端の閉じるボタンが押された時の処理
         */
        private void OnCloseButtonTapped()
        {
            // The pop is not awaited, so the handler returns at once; this button exists only when
            // Initialize received the voice-interaction flag.
            PopAsyncNoAwait(null, true);
        }
    }
}
