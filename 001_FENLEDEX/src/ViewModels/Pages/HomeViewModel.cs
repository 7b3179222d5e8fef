/*
 * Drives the home page: it builds one menu item per layout category offered for the current
 * printer type, and sends a tapped category to either photo location selection or paper settings.
 * Each time the page appears it subscribes to printer type changes, may drop the printer Wi-Fi,
 * and runs a first-launch sequence of introduction, printer type selection and one-time
 * preferences. It then rebuilds the menu if the printer type moved and runs startup notices in
 * order: app version-up prompt, firmware update prompt, startup-state alert. Static flags carry
 * first-launch progress across instances. _firmUpdateTask lets voice interaction wait for a
 * firmware prompt already running, and IsFirmUpMessageShowing holds back ToLayoutPreview while
 * that dialog is up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using ZXing.Client.Result;
using ZXing.Mobile;
using ZXing;
using Xamarin.Essentials;

using FENLEDEX.Models.Preference;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Models;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.DataModel;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.VoiceInteraction;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Library.Permission;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.ViewModels.Shared;
using FENLEDEX.Views.Pages;
using FENLEDEX.Resources.Localize;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// Class HomeViewModel.
    /// </summary>
    public class HomeViewModel : ApplicationVoiceInteractionViewModelBase
    {
        /// <summary>
        /// Backing list for the menu. ChangeMenuLayout replaces it as a whole and never edits it in
        /// place, so each change raises one property notification.
        /// </summary>
        private IEnumerable<LayoutCategoryItem> _layoutCategoryItems;
        private LayoutCategoryItem _selectedItem;

        /// <summary>
        /// Fourteen digits from year down to seconds with no separators, used for the
        /// VersionUpNotifyTime preference.
        /// </summary>
        private const string DateTimeStringFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Starts at the default category with no callback, so ToLayoutPreview has a category
        /// before any tap. DefaultLayoutCategory is read when the instance is built, so it uses the
        /// printer type current at that moment.
        /// </summary>
        private LayoutCategoryItem _lastSelectedItem = new LayoutCategoryItem(DefaultLayoutCategory, null);

        /// <summary>
        /// These three flags are static, so first-launch progress is shared by every HomeViewModel
        /// for the life of the process. _isFirstLaunch goes false only once both other flags are
        /// true.
        /// </summary>
        private static bool _isFirstLaunch = true;
        private static bool _isDisplayedAppIntroduction;
        private static bool _isConfiguredPrinterType;
        /// <summary>
        /// Printer type the menu was last built for. It starts at the enum's default value, so the
        /// first OnAppearing rebuilds the menu whenever the current type differs from that value.
        /// </summary>
        private PrinterTypeConstans.PrinterType _printerType;

        /// <summary>
        /// Gets or sets the layouts.
        /// </summary>
        /// <value>The layouts.</value>
        public IEnumerable<LayoutCategoryItem> LayoutCategoryItems
        {
            get => _layoutCategoryItems;
            set => SetProperty(ref _layoutCategoryItems, value);
        }

        /// <summary>
        /// Gets or sets the select layout.
        /// </summary>
        /// <value>The select layout.</value>
        public LayoutCategoryItem SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// True only while the firmware update dialog is awaited in
        /// ShowFirmVersionUpNotifyAsNeeded. ToLayoutPreview does nothing while it is set.
        /// </summary>
        public bool IsFirmUpMessageShowing { get; private set; }

        // Version Check State
        private enum VersionCheckStatus
        {
            None,
            NeedCheck,//StartupLocalize or Resume
            Checking,
            NotifyVersionUp,
            Complete
        }

        /// <summary>
        /// Set when the user accepts the store prompt. It stops the firmware prompt from also
        /// showing in the same notification pass, and NotifyOnStartupIfNeeded resets it each pass.
        /// </summary>
        private bool _isAppVersionUpExecute = false;
        /// <summary>
        /// Firmware prompt started by NotifyOnStartupIfNeeded and not awaited there.
        /// ExecVoiceInteractionActivity waits on it instead of starting a second prompt while it is
        /// still running.
        /// </summary>
        private Task<bool> _firmUpdateTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeViewModel"/> class.
        /// </summary>
        public HomeViewModel()
        {
            // The right button opens the information menu through OnMenu. The left button opens
            // printer type selection, and both do nothing unless Home is the top page.
            TitleImageName = "img_common_title_applogo";
            RightBarButtonItem = new BarButtonItem
            {
                Icon = BarButtonItem.IconType.Menu,
                Click = OnMenu
            };
            LeftBarButtonItem = new BarButtonItem
            {
                Icon = BarButtonItem.IconType.SelectPrinter,
                Click = OnPrinterMenu
            };
        }
        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            // A file opened from another app is done with once Home shows again (back from its
            // layout preview), so the next shared file is taken.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing = false;

            // Set Event
            if (this.ApplicationCurrentViewModel?.PrinterViewModel != null)
            {
                // Paired with the removal in OnDisappearing, so each visible period holds one
                // subscription and a hidden page gets no printer type events.
                this.ApplicationCurrentViewModel.PrinterViewModel.PropertyChanged += PrinterViewModelPropertyChanged;
            }

            PrinterTypeConstans.PrinterType currentPrinterType = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;

            // workaround for conflict of wifi network

            string currentSsid = String.Empty;
            // An SSID is picked only for QX10 or CP2 with a current printer object. Any other
            // type, or a missing printer, leaves the empty string for NeedsConnect.
            var qx10 = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentQX10Printer;
            var cp2ndG = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentCP2ndGPrinter;
            if (currentPrinterType == PrinterTypeConstans.PrinterType.QX10 && qx10 != null)
            {
                currentSsid = qx10.Ssid;
            }
            else if (currentPrinterType == PrinterTypeConstans.PrinterType.CP2 && cp2ndG != null)
            {
                currentSsid = cp2ndG.Ssid;
            }

            Network network = new Network();
            // When Network.NeedsConnect reports false for this SSID, the disconnect runs on a
            // background task so the page is not held up.
            if (!network.NeedsConnect(currentSsid)) {
                // Turn off automatic communication with the printer, because connect when this app in recent activity.
                // Spawn a thread as it needs time for execution (when tabbed again, inconvenient with a wait)
                DisconnectFromWifi(currentSsid);
            }

            // AppIntroduction (only once)
            if (_isFirstLaunch)
            {
                // If the app version is newer than the last recorded launch, the version is saved
                // and the introduction pushed, but _isConfiguredPrinterType is not set here. For
                // example, on the first appearing after an update the intro shows and
                // _isFirstLaunch stays true. On the next appearing the else branch checks the
                // printer type.
                if (!_isDisplayedAppIntroduction && FENLEDEX.Models.AppInfo.AppInfo.NewerThenLastLaunchVersion())
                {
                    // Show AppIntroduction with VersionUp
                    PreferenceUtil.Save("RecentLaunchVersion", Xamarin.Essentials.AppInfo.VersionString);
                    ToAppIntroduction();

                    _isDisplayedAppIntroduction = true;
                }
                else
                {
                    // AppIntroduction
                    _isDisplayedAppIntroduction = true;

                    // PrinterTypeSelect
                    if (currentPrinterType.Equals(PrinterTypeConstans.PrinterType.None))
                    {
                        // Leaves _isConfiguredPrinterType false, so each appearing during first
                        // launch pushes the selector again until a type is chosen.
                        ToPrinterSelect();
                    }
                    else
                    {
                        _isConfiguredPrinterType = true;
                    }
                }

                // The one-time setup below runs only after the introduction is handled and a
                // printer type exists. After that, _isFirstLaunch turns false for the rest of the
                // process.
                if (_isDisplayedAppIntroduction && _isConfiguredPrinterType)
                {
                    _isFirstLaunch = false;

                    // Generated only when none is stored, so the ID stays fixed across launches:
                    // an uppercase GUID in the 8-4-4-4-12 hex form.
                    var uuid = PreferenceUtil.Load("AppUuid", "");
                    if (String.IsNullOrEmpty(uuid))
                    {
                        uuid = Guid.NewGuid().ToString().ToUpper();
                        PreferenceUtil.Save("AppUuid", uuid);
                    }

                    // Stored once, and kept even if the device locale changes later.
                    var localeInfo = PreferenceUtil.Load("LocaleInfo", "");
                    if (String.IsNullOrEmpty(localeInfo))
                    {
                        localeInfo = CoreUtils.GetCurrentLocaleInfo();
                        PreferenceUtil.Save("LocaleInfo", localeInfo);
                    }

                    // ServiceInfo for use2
                    CloudPhotoProvider.ClearServiceInfo();

                    // resetOldPreference
                    PrintSettingsPreference.ResetOldPreference();
                }
            }

            // Rebuilds the menu only when the type differs from the one the menu was last built
            // for. Updating _printerType afterward also feeds NotifyOnStartupIfNeeded, which reads
            // it next.
            if (_printerType != currentPrinterType)
            {
                // Refresh layout
                ChangeMenuLayout(currentPrinterType);
                _printerType = currentPrinterType;
            }

            // Called on every appearing, not only during first launch.
            PrinterLogger.PostToServer();

            // AppNotificaion
            NotifyOnStartupIfNeeded();
        }
        /// <summary>
        /// Raises the disappearing event.
        /// </summary>
        public override void OnDisappearing()
        {
            // Release Event
            if (this.ApplicationCurrentViewModel?.PrinterViewModel != null)
            {
                // Removes the handler added in OnAppearing before the base class runs its own
                // teardown.
                this.ApplicationCurrentViewModel.PrinterViewModel.PropertyChanged -= PrinterViewModelPropertyChanged;
            }

            base.OnDisappearing();
        }
        /// <summary>
        /// Called when [menu].
        /// </summary>
        public override void OnMenu()
        {
            // Routed through ToInfomationCommand so the Home-on-top guard applies to the menu
            // button too.
            ToInfomationCommand();
        }

        public void ToLayoutPreview()
        {
            // Moves to a pool thread and then back to the main thread, so the navigation runs
            // after the current UI work. The caller returns at once without waiting.
            Task.Run(delegate
            {
                Device.BeginInvokeOnMainThread(async delegate
                {
                    // Skipped while the firmware dialog is up. ShowFirmVersionUpNotifyAsNeeded
                    // calls this again after clearing the flag when a shared file is pending.
                    if (!IsFirmUpMessageShowing) {

                        // Move
                        PrinterTypeConstans.PrinterType printerType = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
                        // A file opened from another app always uses the default category.
                        // Otherwise the last tapped menu category is reused.
                        LayoutCategory layoutCategory = App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing
                            ? DefaultLayoutCategory
                            : _lastSelectedItem.Category;

                        // Layout
                        String layoutDefaultValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.Layout, printerType);
                        // Each setting is stored by enum name with the printer-specific default as
                        // fallback. Enum.Parse throws if the stored text names no member.
                        LayoutType layout = (LayoutType)Enum.Parse(typeof(LayoutType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.Layout, layoutDefaultValue.ToString()));

                        // Paper
                        String paperDefaultValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.Media, printerType);
                        PaperType paper = (PaperType)Enum.Parse(typeof(PaperType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.Media, paperDefaultValue.ToString()));

                        // PrintFinish
                        String printFinishDefaultValue = PrintSettings.GetDefaultValue(layoutCategory, AttributeKey.PrintFinish, printerType);
                        PrintFinishType printFinish = (PrintFinishType)Enum.Parse(typeof(PrintFinishType), PrintSettingsPreference.Get(layoutCategory, AttributeKey.PrintFinish, printFinishDefaultValue));

                        // Page
                        PaperSetting paperSetting = new PaperSetting
                        {
                            Layout = layout,
                            Paper = paper,
                            PrintFinish = printFinish,
                            AutoCorrectionOnPrinterSide = (printerType == PrinterTypeConstans.PrinterType.CP || printerType == PrinterTypeConstans.PrinterType.QX10)
                                ? AutoCorrectionOnPrinterSide.On
                                : AutoCorrectionOnPrinterSide.Off
                        };

                        // Printer-side auto correction is On only for CP and QX10 and Off for
                        // every other type, including CP2. OnSelectedItem uses the same rule.
                        PrintSettings printSettings = new PrintSettings(printerType, layoutCategory, paperSetting);

                        var parameters = new Dictionary<String, Object>
                {
                    { "PrintSettings", printSettings }
                };

                        // The preview receives the whole PrintSettings under the key
                        // PrintSettings, unlike paper settings, which receive only a category.
                        await NavigationService.Instance.PushAsync<LayoutPreviewViewModel>(parameters, false).ConfigureAwait(false);

                    }
                });
            });
        }

        /// <summary>
        /// Marks voice interaction as in progress for every intent except OpenPrinterManual. It
        /// then lets any firmware prompt finish first, and passes the request to the base class
        /// only for a CP2 with a current printer.
        /// </summary>
        public override async void ExecVoiceInteractionActivity(IVoiceInteractionParameters viParameters) {
            if (viParameters.GetIntentType() != VoiceInteractionIntentType.OpenPrinterManual) {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsVoiceInteractionInProcessing = true;
            }

            bool isExecuteUpdate = false;
            // With no task yet, or a finished one, a fresh check runs. That check prompts only if
            // NeedsFirmUpdateCheck is still set, since each check clears it.
            if (_firmUpdateTask?.IsCompleted ?? true) {
                isExecuteUpdate = await ShowFirmVersionUpNotifyAsNeeded();
            }
            else {
                // Waits on a pool thread so the UI thread is not blocked, then reads the finished
                // result.
                await Task.Run(() => _firmUpdateTask.Wait());
                isExecuteUpdate = _firmUpdateTask.Result;
            }

            // If the user chose to update, the firmware modal takes over and the voice request
            // goes no further here.
            if (!isExecuteUpdate) {
                PrinterDataModel printerModel = App.ApplicationCurrentDataModel.PrinterDataModel;
                // Reads the data model directly. Any printer that is not a CP2 with a current
                // CP2ndG printer gets the alert, and the in-progress flag is cleared.
                if (printerModel.CurrentCP2ndGPrinter == null || printerModel.CurrentPrinterType != PrinterTypeConstans.PrinterType.CP2) {
                    // display message "Your printer is CP1500. SIRI can open CP1500 only."

                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_OpenCanNot_Siri_Only_CP1500, LocalizeStrings.gl_OK);
                    App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsVoiceInteractionInProcessing = false;
                }
                else {
                    base.ExecVoiceInteractionActivity(viParameters);
                }
            }
        }

        /// <summary>
        /// Gets the default index.
        /// </summary>
        /// <value>The default index.</value>
        private static LayoutCategory DefaultLayoutCategory
        {
            get
            {
                // QX10 defaults to its square single layout; every other printer type defaults to Single
                // (the first category PrintSettings.GetCategoryList offers for each printer).
                if (App.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.QX10)
                {
                    return LayoutCategory.SquareSingle;
                }
                else
                {
                    return LayoutCategory.Single;
                }
            }
        }

        /// <summary>
        /// description of DisconnectFromWifi.
        /// </summary>
        /// <param name="ssid">The ssid.</param>
        private void DisconnectFromWifi(string ssid) {
            // Runs without being awaited, so errors inside are not seen by the caller. Network
            // priority is reset before the SSID is disconnected.
            Task.Run(async () => {
                Network network = new Network();
                await network.SetNetworkPriorityToDefault();
                network.DisconnectFromWifi(ssid);
            });
        }

        private void ToAppIntroduction()
        {
            // Pushes the walkthrough page in AppIntroduction mode with the back key turned off,
            // posted to the main thread in the same way as ToLayoutPreview.
            Task.Run(delegate
            {
                Device.BeginInvokeOnMainThread(async delegate
                {
                    // Page Transition
                    var parameters = new Dictionary<String, String>
                    {
                        {"Mode", "AppIntroduction"},
                        {"IsEnableBackKey", false.ToString()}
                    };

                    // Page Transition (Push WalkThrough Page)
                    await NavigationService.Instance.PushAsync<WalkThroughViewModel>(parameters, false);
                });
            });
        }

        private void ToPrinterSelect()
        {
            // Called from OnAppearing only while first launch still has no printer type. The modal
            // opens without a close button option.
            Task.Run(delegate
            {
                Device.BeginInvokeOnMainThread(async delegate
                {
                    // Page Transition
                    var parameters = new Dictionary<String, String>
                    {
                        {"IsVisibleCloseButton", "0"},
                    };

                    // Page Transition (Push PrinterTypeSelect Page)
                    await NavigationService.Instance.PushModalAsync<PrinterTypeSelectViewModel>(parameters, true);
                });
            });
        }

        private void ToFirmup()
        {
            // Opens the firmware page in AutoUpdate mode. It is reached only after the user
            // accepts the firmware dialog.
            Task.Run(delegate
            {
                Device.BeginInvokeOnMainThread(async delegate
                {
                    var parameters = new Dictionary<String, String>
                    {
                        {"FirmupMode", "AutoUpdate"},
                    };

                    // Firmup Page Transition
                    await NavigationService.Instance.PushModalAsync<PrinterFirmupViewModel>(parameters, true);
                });
            });
        }

        /// <summary>
        /// Called when [selected item].
        /// </summary>
        /// <param name="item">The item.</param>
        private async void OnSelectedItem(LayoutCategoryItem item)
        {
            // for iPad-Sheet-Modal
            if (item == null)
            {
                // Taps that deliver no item are ignored.
                return;
            }
            // Ignores taps when another page is on top, such as a second tap while a push is still
            // in progress.
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(HomePage))
            {
                return;
            }

            // Stored before the permission check so the category is known during the check. A
            // refusal clears it again.
            _lastSelectedItem = item;

            if (!await UIUtils.AccessPhotoLibraryAndStorageAsync())
            {
                _lastSelectedItem = null;
                return;
            }

            // On iOS, limited photo access only shows a settings alert. The flow still goes on to
            // the next page.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (await UIUtils.IsLimitedAccessPhotoLibrary())
                {
                    await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LimitedPhotoAccessMessage);
                }
            }

            // Voice interaction donation
            if ((_printerType == PrinterTypeConstans.PrinterType.CP2) && (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentCP2ndGPrinter != null))
            {
                // Offered to the platform only for a CP2 with a current printer, matching the rule
                // in ExecVoiceInteractionActivity.
                DependencyService.Get<IVoiceInteractionDonate>().DonatePrintRecentPhotosIntent(item.Category.ToString());
            }

            // The category is kept for photo selection and saved by name for later voice
            // interaction display.
            PhotoSelectionService.Instance.SelectedLayoutCategory = item.Category;
            PreferenceUtil.Save("VoiceInteractionDisplayLayoutCategory", item.Category.ToString());

            // Analyst
            SendLogAnalystLayout(item.Category);

            // Stickers skip paper settings: the layout and finish are fixed to FullPhoto and
            // Glossy, and only the paper comes from preferences. Prebuilt print settings go
            // straight to photo location selection.
            if (item.Category == LayoutCategory.PhotoPrintStickers)
            {
                PrinterTypeConstans.PrinterType printerType = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
                var paperDefaultValue = PrintSettings.GetDefaultValue(item.Category, AttributeKey.Media, printerType);
                var paper = PrintSettingsPreference.Get(item.Category, AttributeKey.Media,
                    paperDefaultValue.ToString());
                var paperType = (PaperType)Enum.Parse(typeof(PaperType), paper);

                PaperSetting paperSetting = new PaperSetting
                {
                    Paper = paperType,
                    Layout = LayoutType.FullPhoto,
                    PrintFinish = PrintFinishType.Glossy,
                    AutoCorrectionOnPrinterSide = (printerType == PrinterTypeConstans.PrinterType.CP || printerType == PrinterTypeConstans.PrinterType.QX10)
                                ? AutoCorrectionOnPrinterSide.On
                                : AutoCorrectionOnPrinterSide.Off
                };

                PrintSettings printSettings = new PrintSettings(printerType, item.Category, paperSetting);

                // Page Transition
                var parameters = new Dictionary<String, Object>
                {
                    // Analyst
                    { "SourcePage", "Home" },
                    { "LayoutPreviewPrintSettings", printSettings },
                    { "LayoutPreviewTransisionMode", NavigationState.Push },
                    { "EnableBackButton", true }
                };
                await NavigationService.Instance.PushAsync<PhotoLocationSelectViewModel>(parameters, true);
            }
            else
            {
                // Page Transition
                var parameters = new Dictionary<String, Object>
                {
                    // Analyst
                    { "SourcePage", "Home" },
                    { "LayoutPreviewLayoutCategory", _lastSelectedItem.Category },
                    { "LayoutPreviewTransisionMode", NavigationState.Push },
                    { "EnableBackButton", true }
                };
                // Other categories pass only the category. The paper settings page gets its print
                // settings from it.
                await NavigationService.Instance.PushAsync<PaperSettingViewModel>(parameters, true);
            }
        }

        /// <summary>
        /// Called when [information command].
        /// </summary>
        private void ToInfomationCommand()
        {
            // Same Home-on-top guard as the taps. The push is started without being awaited.
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(HomePage))
            {
                return;
            }

            // Push
            NavigationService.Instance.PushAsync<Information.InformationMenuViewModel>(null, false);
        }

        private void OnPrinterMenu()
        {
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(HomePage))
            {
                return;
            }

            // Page Transition
            NavigationService.Instance.PushModalAsync<PrinterTypeSelectViewModel>(null, true);
        }

        private void PrinterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var printerViewModel = sender as PrinterViewModel;
            if ((printerViewModel != null) && (e.PropertyName == "CurrentPrinterType"))
            {
                // Rebuilds the menu when CurrentPrinterType changes while Home is visible.
                // _printerType is not updated here, so the next OnAppearing compares against the
                // type of its own last rebuild.
                ChangeMenuLayout(printerViewModel.CurrentPrinterType);
            }
        }

        /// <summary>
        /// description of ChangeMenuLayout.
        /// </summary>
        /// <param name="printerType">The printer type.</param>
        private void ChangeMenuLayout(PrinterTypeConstans.PrinterType printerType)
        {
            if (LayoutCategoryItems != null)
            {
                for (int i = LayoutCategoryItems.Count() - 1; i >= 0; i--)
                {
                    var item = LayoutCategoryItems.ElementAt(i);
                }
                // Assigning null first raises a notification with no items before the new list is
                // set.
                LayoutCategoryItems = null;
            }

            // Set Layout
            var items = new List<LayoutCategoryItem>();

            // One item per category, in the order PrintSettings.GetCategoryList returns them, each
            // wired to OnSelectedItem.
            foreach (var category in PrintSettings.GetCategoryList(printerType))
            {
                items.Add(new LayoutCategoryItem(category, OnSelectedItem));
            }

            LayoutCategoryItems = items;
        }

        #region Analyst
        /// <summary>
        /// description of SendLogAnalystLayout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        private void SendLogAnalystLayout(LayoutCategory layout)
        {
            var eventData = new Dictionary<string, object>()
            {
                { "str_layout", AnalystLogger.LayoutString(layout) }
            };
            // Logs one analytics event per category tap, with the layout turned into text by
            // AnalystLogger.LayoutString.
            AnalystLogger.LogEvent("fenledex_layout_select", eventData);
        }
        #endregion

        #region App Notification
        /// <summary>
        /// description of NotifyOnStartupIfNeeded.
        /// </summary>
        private async void NotifyOnStartupIfNeeded()
        {
            // Runs only once a printer type is set; _printerType was refreshed just before in
            // OnAppearing. The steps run in order, and the firmware prompt is stored, not awaited,
            // so the startup-state alert can follow while it is still pending.
            if (_printerType != PrinterTypeConstans.PrinterType.None)
            {
                _isAppVersionUpExecute = false;

                await ShowAppVersionUpNotify();

                _firmUpdateTask = ShowFirmVersionUpNotifyAsNeeded();

                await NotifyByAppStartupState();
            }
        }

        private async Task ShowAppVersionUpNotify()
        {
            // Cleared before asking, so the prompt shows once per version-up signal whatever the
            // answer.
            if (App.IsApplicationVersionUp)
            {
                App.IsApplicationVersionUp = false;

                var answer = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Prompt_VersionUp, LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);

                if (answer)
                {
                    // Save the last notification time to prevent multiple notifications
                    PreferenceUtil.Save("VersionUpNotifyTime", DateTime.Now.ToString(DateTimeStringFormat));

                    await DependencyService.Get<IApplicationLinkManager>().OpenApplicationStore(LinkApplication.FENLEDEX);
                    _isAppVersionUpExecute = true;
                }
                else
                {
                    PreferenceUtil.Save("VersionUpNotifyTime", DateTime.Now.ToString(DateTimeStringFormat));
                }
            }
        }

        /// <summary>
        /// Prompts only when a check was requested, the printer type supports firmware updates, the
        /// store was not just opened, no shared file is being opened, and the version is not
        /// skipped. It returns true only when the user accepts the update.
        /// </summary>
        private async Task<bool> ShowFirmVersionUpNotifyAsNeeded()
        {
            bool isExecuteUpdate = false;
            if (PrinterService.Instance.NeedsFirmUpdateCheck && PrinterService.Instance.FirmupSupportedPrinter(_printerType) && !_isAppVersionUpExecute && !App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing && !IsSkipFiremVersion())
            {
                // Cleared before comparing, so one request gives at most one prompt even if this
                // runs again at once.
                PrinterService.Instance.NeedsFirmUpdateCheck = false;

                PrinterFirmupServiceConstants.FirmupStatus firmUpStatus = PrinterService.Instance.CompareFirmVersion(_printerType);

                if (firmUpStatus == PrinterFirmupServiceConstants.FirmupStatus.LatestDownloaded)
                {
                    var message = String.Empty;
                    // Text exists only for CP2 and QX10. For any other type the dialog is skipped
                    // and isExecuteUpdate stays false.
                    if (_printerType == PrinterTypeConstans.PrinterType.CP2)
                    {
                        message = LocalizeStrings.ms_Firmup_Latest_Version_CP1500 + Environment.NewLine + LocalizeStrings.ms_Firmup_Confirm;
                    }
                    else if (_printerType == PrinterTypeConstans.PrinterType.QX10)
                    {
                        message = LocalizeStrings.ms_Firmup_Latest_Version_QX10 + Environment.NewLine + LocalizeStrings.ms_Firmup_Confirm;
                    }
                    if (!String.IsNullOrEmpty(message))
                    {
                        IsFirmUpMessageShowing = true;
                        isExecuteUpdate = await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel);

                        // ダイアログで「キャンセル」ボタンを押下した場合でも、ダイアログは1回のみ表示するため、ファームアップデータの情報を保存しておく。
                        FirmwareDetail firmwareDetail = PrinterService.Instance.GetFirmDetail(_printerType);
                        if (firmwareDetail != null)
                        {
                            // From now on IsSkipFiremVersion returns true for this version and any
                            // older one offered.
                            PreferenceUtil.Save("FirmUpdateSkipVersion", firmwareDetail.ExtVersion);
                        }
                    }

                    if (isExecuteUpdate)
                    {
                        ToFirmup();

                        // ファームウェアアップデートを別アプリで開始された場合、/SPL用のTMPディレクトリをクリアする
                        if (App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing)
                        {
                            var tmpPath = PathEx.GetDirectoryPath(DirectoryKey.TmpShare);
                            if (FileEx.Exists(tmpPath))
                            {
                                FileEx.DeleteDirectory(tmpPath, true);
                            }

                            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing = false;
                        }
                    }
                    else
                    {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Canceled + Environment.NewLine + LocalizeStrings.ms_Firmup_Canceled_Auto_Update, LocalizeStrings.gl_OK);
                    }

                    // Cleared before ToLayoutPreview, which would otherwise return at once.
                    IsFirmUpMessageShowing = false;

                    // Open-in processing was false on entry, so it is true here only if it was set
                    // while the dialogs were awaited. The accept path clears it above, so only
                    // then does the pending file go to preview.
                    if (App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing) {
                        ToLayoutPreview();
                    }
                }
                else if (firmUpStatus == PrinterFirmupServiceConstants.FirmupStatus.LatestNotDownloaded)
                {
                    // A newer firmware not yet downloaded causes no prompt. The file for the
                    // returned detail is deleted.
                    FirmwareDetail firmwareDetail = PrinterService.Instance.GetFirmDetail(_printerType);
                    PrinterService.Instance.DeleteFirmwareFile(firmwareDetail);
                }
            }

            return isExecuteUpdate;
        }

        /// <summary>
        /// Returns true to skip the prompt. No stored version means do not skip. A missing service
        /// detail or an unparsable version means skip.
        /// </summary>
        private bool IsSkipFiremVersion() {
            var skipFirmUpdateVersion = PreferenceUtil.Load("FirmUpdateSkipVersion", "");

            if (String.IsNullOrEmpty(skipFirmUpdateVersion)) {
                return false;
            }

            // 基本的に直近のファームアップデータバージョンを取得する場合には常に skipFirmUpdateVersion より大きいバージョンが選択されるので、
            // 念のため PrinterService から取得できる バージョンが 以上の場合のみ skip するように製作しました。

            try {
                FirmwareDetail firmwareDetail = PrinterService.Instance.GetFirmDetail(_printerType);
                if (firmwareDetail == null) {
                    return true;
                }

                // System.Version compares part by part as numbers. For example, a stored 1.2.0
                // against an offered 1.10.0 gives 2 < 10, so no skip, and a stored 1.3.0 against
                // 1.3.0 skips.
                Version printerSvcFirmVersion = new Version(firmwareDetail.ExtVersion);
                if (new Version(skipFirmUpdateVersion) >= printerSvcFirmVersion) {
                    return true;
                }
            }
            catch(Exception e){
                // Version throws on malformed text. The error is logged, and the prompt is skipped
                // rather than shown.
                DebugLog.Error(null, e, "");
                return true;
            }

            return false;
        }

        private async Task NotifyByAppStartupState()
        {
            try
            {
                // Normal returns without writing the state. The two listed states show the
                // hibernation alert only when the platform offers the unused-app-restrictions
                // option.
                switch (App.StartupState)
                {
                    case App.AppStartupState.Normal:
                        return;

                    case App.AppStartupState.NeedCallPermissionNetworkStatus:
                    case App.AppStartupState.Error:
                        if (DependencyService.Get<IPermissions>().HasUnusedAppRestrictionsOption()) {
                            var message = LocalizeStrings.ms_Wifi_Access_Denied_AppHibernation_Android;
                            await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);
                        }
                        break;
                }

                // Reset after any non-Normal state, so the alert shows at most once per startup
                // state.
                App.StartupState = App.AppStartupState.Normal;
            }
            catch(Exception e)
            {
                // An exception before the reset leaves the state unchanged, so the next pass may
                // show the alert again.
                DebugLog.Error(this, e, "");
            }
        }
        #endregion
    }

    /// <summary>
    /// Photo Adjust Result
    /// </summary>
    class PhotoAdjustResultArgs
    {
        /// <summary>
        /// Plain holder for three integer adjustment values. No range is enforced on them here.
        /// </summary>
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public int Saturation { get; set; }
    }
}
