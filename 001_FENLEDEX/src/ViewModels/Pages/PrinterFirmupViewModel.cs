/*
 * Runs a printer firmware update as a sequence of screen steps, with the current step held in
 * Mode: an info panel, change notes, two confirmation pages, download with progress, a prompt to
 * transfer, transfer to the printer, and a completion panel. Each Switch method first calls Init
 * to reset the bound properties, then sets the bar buttons, texts, view type, button set and Mode
 * for its step. ExecuteNext, ExecuteBack, OnBack and OnBackButtonPressed read Mode to pick the
 * next step or to leave the page. Download and transfer each run under a System.Timers.Timer whose
 * Elapsed handler cancels the service call after a timeout that depends on the printer type, and
 * ProgressCallback posts progress to the main thread. CancelDownload and DownloadFirmware
 * coordinate through _isCanceled and a ManualResetEvent, and the transfer path connects to the
 * printer's Wi-Fi, checks the version again and disconnects in a finally block.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEDEX.Common.Binding;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Constants;
using static FENLEDEX.Constants.PrinterConstants;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.ViewModels.ModelBase;
using System.Collections.Generic;
using System.Windows.Input;
using FENLEDEX.Common;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.FileAccess;
using System.Threading;
using FENLEDEX.Models.ApplicationLink;
using Timer = System.Timers.Timer;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Library.Log;


namespace FENLEDEX.ViewModels.Pages
{
    public class PrinterFirmupViewModel : ApplicationViewModelBase
    {
        #region const
        /// <summary>
        /// Key and values read from the Dictionary&lt;String, String&gt; passed to Initialize. Only
        /// the AutoUpdate value turns auto-update mode on; ManualUpdate, any other value or a
        /// missing key leaves it off.
        /// </summary>
        public const string InitializeParamFirmupModeKey = "FirmupMode";
        public const string InitializeParamFirmupModeAutoUpdate = "AutoUpdate";
        public const string InitializeParamFirmupModeManualUpdate = "ManualUpdate";
        #endregion

        #region property
        private PrinterFirmupSteps _mode;
        /// <summary>
        /// The current step. Every navigation handler switches on it, so a Switch method must set
        /// it last to the step it has just built.
        /// </summary>
        public PrinterFirmupSteps Mode
        {
            set => SetProperty(ref _mode, value);
            get => _mode;
        }

        private PrinterFirmupViewType _viewType;
        /// <summary>
        /// Chooses the panel layout the view shows. This code uses Main, WebView, Progress and
        /// Label.
        /// </summary>
        public PrinterFirmupViewType ViewType
        {
            set => SetProperty(ref _viewType, value);
            get => _viewType;
        }

        private PrinterFirmupButtonType _buttonType;
        /// <summary>
        /// Chooses the button set shown under the panel, for example Next, AgreeDisagree,
        /// DownloadCancel, Cancel, OKCancel, OK or None.
        /// </summary>
        public PrinterFirmupButtonType ButtonType
        {
            set => SetProperty(ref _buttonType, value);
            get => _buttonType;
        }

        private string _header;
        public string Header
        {
            set => SetProperty(ref _header, value);
            get => _header;
        }

        private string _description;
        public string Description
        {
            set => SetProperty(ref _description, value);
            get => _description;
        }

        private string _currentversion;
        public string CurrentVersion
        {
            set => SetProperty(ref _currentversion, value);
            get => _currentversion;
        }

        private string _latestversion;
        public string LatestVersion
        {
            set => SetProperty(ref _latestversion, value);
            get => _latestversion;
        }

        /// <summary>
        /// Backing field for FileSize. It holds the formatted text from GetMainFileSize, not a
        /// number.
        /// </summary>
        private string _filesizse;
        public string FileSize
        {
            set => SetProperty(ref _filesizse, value);
            get => _filesizse;
        }

        private WebViewSource _webSource;
        /// <summary>
        /// A file URL for the changes, EULA or caution page. Init sets it to null, so it has a
        /// value only while one of those pages is shown.
        /// </summary>
        public WebViewSource WebSource
        {
            set => SetProperty(ref _webSource, value);
            get => _webSource;
        }

        private string _progressTitle;
        public string ProgressTitle
        {
            set => SetProperty(ref _progressTitle, value);
            get => _progressTitle;
        }

        private double _progress;
        /// <summary>
        /// Updated through ProgressCallback during both download and transfer. Init,
        /// SwitchDownloading, SwitchTransferring and DownloadFirmware each reset it to 0.
        /// </summary>
        public double Progress
        {
            set => SetProperty(ref _progress, value);
            get => _progress;
        }

        private ICommand _showChangesCommand;
        public ICommand ShowChangesCommand
        {
            get
            {
                // The command is created on first read and cached, so the binding always gets the
                // same instance. It opens the change notes whatever Mode is.
                if (_showChangesCommand == null) {
                    _showChangesCommand = new DelegateCommand(SwitchChanges);
                }
                return _showChangesCommand;
            }
        }

        private ICommand _nextButtonCommand;
        public ICommand NextButtonCommand
        {
            get
            {
                // Created once on first read. ExecuteNext decides what the button does from the
                // current Mode.
                if (_nextButtonCommand == null) {
                    _nextButtonCommand = new DelegateCommand(ExecuteNext);
                }
                return _nextButtonCommand;
            }
        }

        private ICommand _backButtonCommand;
        public ICommand BackButtonCommand
        {
            get
            {
                // Created once on first read. ExecuteBack acts only in the Caution, Eula and
                // ConfirmTransfer steps, where it calls Abort.
                if (_backButtonCommand == null) {
                    _backButtonCommand = new DelegateCommand(ExecuteBack);
                }
                return _backButtonCommand;
            }
        }
        #endregion
        #region member
        /// <summary>
        /// Makes OnAppearing load the firmware details and choose the first step only once, so
        /// returning to the page does not restart the flow.
        /// </summary>
        private bool _isFirstAppear = true;
        /// <summary>
        /// Timer intervals in milliseconds: 60000 is 60 seconds for QX10, and 90000 is 90 seconds
        /// for every other printer type.
        /// </summary>
        private const int FirmupTimeoutIntervalQX10 = 60000;
        private const int FirmupTimeoutIntervalCP1500 = 90000;
        /// <summary>
        /// Created lazily by the properties below and reused across steps.
        /// </summary>
        private FENLEDEX.Models.NavigationItem.BarButtonItem _closeRightBarButtonItem;
        private FENLEDEX.Models.NavigationItem.BarButtonItem _hideLeftBarButtonItem;
        /// <summary>
        /// Filled in OnAppearing. It supplies the page paths, latest version, size and downloaded
        /// file path, and is set to null after a not-required transfer result.
        /// </summary>
        private FirmwareDetail _firmupData;
        /// <summary>
        /// Created in ConnectToPrinter and cleared in DisconnectFromWifi; null means there is no
        /// printer connection to undo.
        /// </summary>
        private Network _network;
        private bool _isAutoUpdate;
        /// <summary>
        /// Set in Initialize. When true, OnAppearing goes straight to the transfer prompt and skips
        /// the download.
        /// </summary>
        private bool _isFirmDownloadCompleted;
        /// <summary>
        /// True only after the user confirms the cancel dialog in CancelDownload. DownloadFirmware
        /// sets it back to false at the start of each attempt.
        /// </summary>
        private bool _isCanceled;
        /// <summary>
        /// Starts signaled. CancelDownload resets it while its dialog is open and sets it
        /// afterwards, so the download task waits until the user's answer is stored in _isCanceled.
        /// </summary>
        private ManualResetEvent _notProcessingCancel = new ManualResetEvent(true);
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrinterFirmupViewModel() : base()
        {
            Title = LocalizeStrings.gl_Menu_Firmup_Title;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(object param)
        {
            base.Initialize(param);

            if (param != null) {
                // The cast fails with InvalidCastException if the parameter is not a
                // Dictionary<String, String>. For example, {"FirmupMode":"AutoUpdate"} makes
                // _isAutoUpdate true.
                var data = (Dictionary<String, String>)param;
                if (data.ContainsKey(InitializeParamFirmupModeKey)) {
                    this._isAutoUpdate = (data?[InitializeParamFirmupModeKey] == InitializeParamFirmupModeAutoUpdate);
                }
            }
            PrinterTypeConstans.PrinterType printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            // Checked before the page appears, so OnAppearing can start at the transfer prompt
            // when the firmware file is already on the device.
            this._isFirmDownloadCompleted = PrinterService.Instance.IsDownloadCompletedFirmware(printerType);
        }

        /// <summary>
        /// 画面表示
        ///   すべてのView初期化終了後に呼ばれる
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            // The flag is cleared before any work, so later appearances keep the current step.
            if (_isFirstAppear) {
                _isFirstAppear = false;
                this._firmupData = PrinterService.Instance.GetFirmDetail(App.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
                // If a download already finished, the user is taken straight to the transfer
                // confirmation instead of the info panel.
                if (this._isFirmDownloadCompleted) {
                    SwitchConfirmTransfer();
                }
                else {
                    SwitchMain();
                }
            }
        }

        /// <summary>
        /// Backボタン押下
        /// </summary>
        /// <returns>Backボタン押下処理済み[true:多重で処理しない/false:処理する]</returns>
        public override bool? OnBackButtonPressed()
        {
            // メニュー表示中の場合
            if (NavigationService.Instance.IsDisplayingPopup) {
                // While a popup is shown, the press is reported as handled and the step does not
                // change.
                return true;
            }

            // ハードウェアBackボタン無効
            switch (this.Mode) {
                // On the web page steps, hardware back moves back one step in the flow, the same
                // as OnBack.
                case PrinterFirmupSteps.Changes:    // パネルの変更内容表示
                case PrinterFirmupSteps.Caution:    // パネルのご確認（２）表示
                case PrinterFirmupSteps.Eula:       // パネルのご確認（１）
                    OnBack();
                    return true;
                // These steps consume the press and do nothing, so hardware back cannot leave the
                // info panel or interrupt download, transfer or completion.
                case PrinterFirmupSteps.Main:       // 管理画面パネル（１）
                case PrinterFirmupSteps.Downloading:       // ダウンロード中
                case PrinterFirmupSteps.ConfirmTransfer:       // ダウンロード完了
                case PrinterFirmupSteps.Transferring:       // 更新処理中
                case PrinterFirmupSteps.Completed:       // プリンター再起動後
                    return true;

                // Any other Mode lets the base class handle the press.
                default:                            // エラー画面「Stop」「Retry」 / 確認メッセージ「はい」「いいえ」 / その他
                    return base.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// Backボタン押下
        /// </summary>
        /// <param name="param">パラメータ[null許容]</param>
        /// <param name="animated">画面遷移アニメーション実行することtrue/しないときfalse</param>
        public override void OnBack(object param = null, bool animated = true)
        {
            // Changes and Eula return to the info panel, and Caution returns to Eula. Every other
            // Mode, including Transferring after a result, leaves the page through base.OnBack.
            switch (Mode) {
                case PrinterFirmupSteps.Changes:       // パネルの変更内容表示
                case PrinterFirmupSteps.Eula:       // パネルのご確認（１）
                    SwitchMain();
                    break;

                case PrinterFirmupSteps.Caution:       // パネルのご確認（２）表示
                    // Noボタンを押した場合と同等処理
                    SwitchEula();
                    break;

                case PrinterFirmupSteps.Main:       // 管理画面パネル（１）
                case PrinterFirmupSteps.Completed:       // プリンター再起動後
                default:                            // その他
                    base.OnBack();
                    break;
            }
        }

        /// <summary>
        /// 接続残時間
        /// </summary>
        private int FirmupTimeoutInterval {
            get {
                // Example: a QX10 gets 60000 ms; CP1500 and any other type fall to the default and
                // get 90000 ms.
                switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
                    case PrinterTypeConstans.PrinterType.QX10:
                        // アドバンストプリンターの場合
                        return FirmupTimeoutIntervalQX10;

                    default:
                        // コンパクトプリンターの場合
                        return FirmupTimeoutIntervalCP1500;
                }
            }
        }

        /// <summary>
        /// BarButtonItem 右
        /// </summary>
        private BarButtonItem CloseRightBarButtonItem {
            get {
                if (_closeRightBarButtonItem == null) {
                    // Created once. The close icon runs Abort, which shows the cancel message and
                    // leaves the page.
                    _closeRightBarButtonItem = new BarButtonItem {
                        Icon = BarButtonItem.IconType.Close,
                        Click = Abort
                    };
                }
                return _closeRightBarButtonItem;
            }
        }

        /// <summary>
        /// BarButtonItem 左(非表示)
        /// </summary>
        private BarButtonItem HideLeftBarButtonItem {
            get {
                if (_hideLeftBarButtonItem == null) {
                    // An empty title with a no-op click, so the left slot shows nothing that can
                    // be used while this item is set.
                    _hideLeftBarButtonItem = new BarButtonItem {
                        TitleText = "",
                        Click = () => { }
                    };
                }
                return _hideLeftBarButtonItem;
            }
        }

        /// <summary>
        /// Nextボタン押下
        /// </summary>
        private async void ExecuteNext()
        {
            // Forward order is Main, Eula, Caution, then Downloading; ConfirmTransfer starts
            // Transferring, and Completed leaves the page through OnBack. Because the method is
            // async void, exceptions from the awaited calls are not returned to the command.
            switch (Mode) {
                case PrinterFirmupSteps.Main:
                    SwitchEula();
                    break;

                case PrinterFirmupSteps.Caution:
                    SwitchDownloading();
                    break;

                case PrinterFirmupSteps.Completed:
                    OnBack();
                    break;

                case PrinterFirmupSteps.Eula:
                    SwitchCaution();
                    break;

                case PrinterFirmupSteps.ConfirmTransfer:
                    await SwitchTransferring();
                    break;

                case PrinterFirmupSteps.Downloading:
                    // In Downloading the button acts as Cancel. After the user has confirmed a
                    // cancel, further presses are ignored so a second dialog cannot open.
                    if (!_isCanceled)
                        await CancelDownload();
                    break;
            }
        }

        /// <summary>
        /// Backボタン押下
        /// </summary>
        private void ExecuteBack()
        {
            // Only the steps that show a Cancel or Disagree style button react here, and each one
            // aborts the whole update. The other steps ignore the command.
            switch (Mode) {
                case PrinterFirmupSteps.Main:
                    break;

                case PrinterFirmupSteps.Changes:
                    break;

                case PrinterFirmupSteps.Caution:
                    Abort();
                    break;

                case PrinterFirmupSteps.Eula:
                    Abort();
                    break;

                case PrinterFirmupSteps.Downloading:
                    break;

                case PrinterFirmupSteps.ConfirmTransfer:
                    Abort();
                    break;

                case PrinterFirmupSteps.Transferring:
                    break;

                case PrinterFirmupSteps.Completed:
                    break;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Clears the bar buttons, texts, web source and progress so each step only sets what
            // it shows. Description is not reset here, so it keeps its last text until a step sets
            // it.
            LeftBarButtonItem = null;
            RightBarButtonItem = null;
            Header = String.Empty;
            CurrentVersion = String.Empty;
            LatestVersion = String.Empty;
            FileSize = String.Empty;
            ViewType = PrinterFirmupViewType.Main;
            ButtonType = PrinterFirmupButtonType.None;
            Mode = PrinterFirmupSteps.Main;
            WebSource = null;
            ProgressTitle = String.Empty;
            Progress = 0.0d;
            return;
        }

        /// <summary>
        /// 管理画面パネル（１）
        /// </summary>
        private void SwitchMain()
        {
            // The info panel shows the close button on the right, hides the left item, and fills
            // the header, versions and size from the printer and _firmupData.
            Init();
            LeftBarButtonItem = HideLeftBarButtonItem;
            RightBarButtonItem = CloseRightBarButtonItem;
            Header = GetMainHeader();
            CurrentVersion = GetMainCurrentVersion();
            LatestVersion = GetMainLatestVersion();
            FileSize = GetMainFileSize();
            ViewType = PrinterFirmupViewType.Main;
            ButtonType = PrinterFirmupButtonType.Next;
            Mode = PrinterFirmupSteps.Main;
            return;
        }

        /// <summary>
        /// パネルの変更内容表示
        /// </summary>
        private void SwitchChanges()
        {
            Init();
            // No bar buttons are set, so hardware back, through OnBack, is the way back to the
            // info panel.
            LeftBarButtonItem = null;
            RightBarButtonItem = null;
            WebSource = (WebViewSource)ConvertLocaleUrl(_firmupData?.ChangesHtmlFilePath);
            ViewType = PrinterFirmupViewType.WebView;
            ButtonType = PrinterFirmupButtonType.None;
            Mode = PrinterFirmupSteps.Changes;
            return;
        }

        /// <summary>
        /// パネルのご確認（１）
        /// </summary>
        private void SwitchEula()
        {
            Init();
            LeftBarButtonItem = null;
            RightBarButtonItem = null;
            // _firmupData is accessed with ?. but its path still goes into Uri.EscapeUriString. In
            // this step, ExecuteNext moves to Caution and ExecuteBack aborts.
            WebSource = (WebViewSource)ConvertLocaleUrl(_firmupData?.EulaHtmlFilePath);
            ViewType = PrinterFirmupViewType.WebView;
            ButtonType = PrinterFirmupButtonType.AgreeDisagree;
            Mode = PrinterFirmupSteps.Eula;
            return;
        }

        /// <summary>
        /// パネルのご確認（２）
        /// </summary>
        private void SwitchCaution()
        {
            Init();
            LeftBarButtonItem = null;
            RightBarButtonItem = null;
            WebSource = (WebViewSource)ConvertLocaleUrl(_firmupData?.CautionHtmlFilePath);
            ViewType = PrinterFirmupViewType.WebView;
            // Here ExecuteNext starts the download and ExecuteBack aborts.
            ButtonType = PrinterFirmupButtonType.DownloadCancel;
            Mode = PrinterFirmupSteps.Caution;
            return;
        }

        /// <summary>
        /// ダウンロード中
        /// </summary>
        private void SwitchDownloading()
        {
            Init();
            LeftBarButtonItem = HideLeftBarButtonItem;
            Header = LocalizeStrings.gl_Firmup_Download_Title;
            Description = LocalizeStrings.gl_Firmup_Download_Description;
            Progress = 0.0d;
            ViewType = PrinterFirmupViewType.Progress;
            ButtonType = PrinterFirmupButtonType.Cancel;
            // Mode is set before the download starts, so a Cancel press during the download is
            // routed to CancelDownload.
            Mode = PrinterFirmupSteps.Downloading;

            // DownloadFirmware is async void and is not awaited, so this method returns while the
            // download runs. The step changes later through FirmwareDownloadCompleted or Abort.
            DownloadFirmware();
            return;
        }

        /// <summary>
        /// ダウンロード完了
        /// </summary>
        private void SwitchConfirmTransfer()
        {
            Init();
            LeftBarButtonItem = HideLeftBarButtonItem;
            Header = LocalizeStrings.gl_Firmup_Download_Completed_Title;
            Description = LocalizeStrings.gl_Firmup_Download_Completed_Description;
            ViewType = PrinterFirmupViewType.Label;
            // OK runs SwitchTransferring through ExecuteNext, and the cancel button runs Abort
            // through ExecuteBack.
            ButtonType = PrinterFirmupButtonType.OKCancel;
            Mode = PrinterFirmupSteps.ConfirmTransfer;
            return;
        }

        /// <summary>
        /// 更新処理中
        /// </summary>
        private async Task SwitchTransferring()
        {
            Init();
            LeftBarButtonItem = HideLeftBarButtonItem;
            Header = LocalizeStrings.gl_Firmup_Transfer_Title;
            Description = LocalizeStrings.gl_Firmup_Transfer_Description;
            Progress = 0.0d;
            ViewType = PrinterFirmupViewType.Progress;
            // With no buttons, nothing can be pressed during the transfer; hardware back is also
            // consumed in this Mode.
            ButtonType = PrinterFirmupButtonType.None;
            Mode = PrinterFirmupSteps.Transferring;

            var result = await FirmupProcessAsync();
            // The whole connect, check and transfer sequence is awaited before the result is
            // handled. A Retry in FirmupCompleted calls this method again.
            await FirmupCompleted(result);
        }

        /// <summary>
        /// プリンター再起動後
        /// </summary>
        private void SwitchCompleted()
        {
            Init();
            LeftBarButtonItem = HideLeftBarButtonItem;
            Header = LocalizeStrings.gl_Firmup_Transfer_Completed_Title;
            Description = GetCompletedDescription();
            ViewType = PrinterFirmupViewType.Label;
            // The OK button goes through ExecuteNext to OnBack, and Mode Completed makes that
            // leave the page.
            ButtonType = PrinterFirmupButtonType.OK;
            Mode = PrinterFirmupSteps.Completed;
            return;
        }

        /// <summary>
        /// 画面ヘッダー文言 (管理画面パネル（１）)
        /// </summary>
        /// <returns></returns>
        private string GetMainHeader()
        {
            // Printer types other than QX10 and CP1500 get an empty header.
            switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
                case PrinterTypeConstans.PrinterType.QX10:
                    return LocalizeStrings.gl_Firmup_Latest_Version_QX10;

                case PrinterTypeConstans.PrinterType.CP1500:
                    return LocalizeStrings.gl_Firmup_Latest_Version_CP1500;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 現在バージョン　(管理画面パネル（１）)
        /// </summary>
        /// <returns></returns>
        private string GetMainCurrentVersion()
        {
            // If no current printer is found, the ?. returns null and CurrentVersion shows
            // nothing.
            return PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType)?.ExtFirmVersion;
        }

        /// <summary>
        /// 最新バージョン　(管理画面パネル（１）)
        /// </summary>
        /// <returns></returns>
        private string GetMainLatestVersion()
        {
            // Returns null when _firmupData is null.
            return _firmupData?.ExtVersion;
        }

        /// <summary>
        /// ファイルサイズ　(管理画面パネル（１）)
        /// </summary>
        /// <returns></returns>
        private string GetMainFileSize()
        {
            // Divides by 1024 twice: 5,242,880 gives 5.00 after the F2 format. If _firmupData is
            // null the lifted division is null and ?? gives 0, shown as 0.00.
            var fileSize = _firmupData?.FileSize / 1024d / 1024d ?? 0;
            return string.Format(LocalizeStrings.gl_Firmup_Latest_File_Size, $"{fileSize:F2}");
        }

        /// <summary>
        /// 説明文言 (プリンター再起動後)
        /// </summary>
        /// <returns></returns>
        private string GetCompletedDescription()
        {
            // A common line plus a model-specific line joined with a newline. Other printer types
            // get an empty description.
            switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
                case PrinterTypeConstans.PrinterType.QX10:
                    return LocalizeStrings.gl_Firmup_Transfer_Completed_Description + Environment.NewLine + LocalizeStrings.gl_Firmup_Transfer_Completed_Description_QX10;

                case PrinterTypeConstans.PrinterType.CP1500:
                    return LocalizeStrings.gl_Firmup_Transfer_Completed_Description + Environment.NewLine + LocalizeStrings.gl_Firmup_Transfer_Completed_Description_CP2ndG;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// キャンセル処理
        /// </summary>
        private async void Abort()
        {
            var message = LocalizeStrings.ms_Firmup_Canceled;

            if (_isAutoUpdate) {
                // In auto-update mode a second line is added to the cancel message.
                message += Environment.NewLine + LocalizeStrings.ms_Firmup_Canceled_Auto_Update;
            }

            await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK);
            // Calls base.OnBack, not the override, so the page is left whatever the current Mode
            // is, rather than stepping back within the flow.
            base.OnBack();
        }

        /// <summary>
        /// ファームウェアダウンロード実行
        /// </summary>
        private async void DownloadFirmware()
        {
            Progress = 0.0d;
            var firmwareDownloadStatus = PrinterFirmupServiceConstants.FirmupDownloadStatus.None;
            _isCanceled = false;
            // Starts at -1 so the finally block still has a value to pass to EndBackgroundTask if
            // BeginBackgroundTask throws.
            long taskId = -1;

            try {
                taskId = AppInfo.BeginBackgroundTask();
                AppInfo.SetKeepScreen(true);
                // The download and the wait on the event run on a worker thread, so WaitOne does
                // not block the UI thread while the cancel dialog is shown.
                await Task.Run(async () => {
                    using (Timer timeoutTimer = new Timer(FirmupTimeoutInterval)) {
                        // Elapsed cancels the service download. Because the timer repeats until
                        // stopped, a QX10 download still running at 60 s is cancelled at that
                        // point, and again every interval after that.
                        timeoutTimer.Elapsed += (sender, e) => PrinterService.Instance.CancelDownloadFirm();
                        timeoutTimer.Start();
                        firmwareDownloadStatus = await PrinterService.Instance.DownloadFirmAsync(_firmupData, ProgressCallback);
                        timeoutTimer.Stop();
                    }
                    // Returns at once unless a cancel dialog is open; if one is, it waits for the
                    // answer so _isCanceled is final before it is read below.
                    _notProcessingCancel.WaitOne();
                });

                if (_isCanceled) {
                    // The downloaded file is removed and its path cleared, so a later visit does
                    // not treat a cancelled download as a finished one.
                    if (!String.IsNullOrEmpty(_firmupData?.FirmwareFilePath)) {
                        if (FileEx.Exists(_firmupData.FirmwareFilePath)) {
                            FileEx.DeleteFile(_firmupData.FirmwareFilePath);
                        }
                        _firmupData.FirmwareFilePath = String.Empty;
                    }
                    Abort();
                } else {
                    // Every result the user did not cancel, including a timeout cancel, is handled
                    // by FirmwareDownloadCompleted.
                    FirmwareDownloadCompleted(firmwareDownloadStatus);
                }
            } finally {
                // Always releases the keep-screen flag and the background task. An exception then
                // continues out of this async void method.
                AppInfo.SetKeepScreen(false);
                AppInfo.EndBackgroundTask(taskId);
            }
        }

        /// <summary>
        /// ファームウェアダウンロード完了
        /// </summary>
        /// <param name="firmwareDownloadStatus"></param>
        private void FirmwareDownloadCompleted(PrinterFirmupServiceConstants.FirmupDownloadStatus firmwareDownloadStatus)
        {
            // The status handling shows dialogs and changes bound properties, so it runs on the
            // main thread.
            Device.BeginInvokeOnMainThread(async () => {
                if (firmwareDownloadStatus == PrinterFirmupServiceConstants.FirmupDownloadStatus.Success) {
                    // ダウンロード完了
                    SwitchConfirmTransfer();
                }
                else if (firmwareDownloadStatus == PrinterFirmupServiceConstants.FirmupDownloadStatus.Cancel) {
                    DebugLog.Info(this, "Called FirmwareDownloadCompleted() but FirmupDownloadStatus is Canceled.");
                    // A cancel that reaches here was not confirmed by the user, such as a timeout.
                    // It is handled like a download error.
                    if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_DL_Error, LocalizeStrings.ms_Stop, LocalizeStrings.ms_Retry)) {
                        Abort();
                    } else {
                        DownloadFirmware();
                    }
                }
                else {
                    // エラー処理
                    if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_DL_Error, LocalizeStrings.ms_Stop, LocalizeStrings.ms_Retry)) {
                        // Stop, the first choice, aborts the update. Retry starts DownloadFirmware
                        // again, which resets the progress while staying in the Downloading step.
                        Abort();
                    } else {
                        DownloadFirmware();
                    }
                }
            });
        }

        /// <summary>
        /// ファームウェアダウンロードキャンセル
        /// </summary>
        private async Task CancelDownload()
        {
            // Reset before the dialog opens, so a download that finishes meanwhile waits at
            // WaitOne instead of being reported before the user answers.
            _notProcessingCancel.Reset();
            _isCanceled = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Confirm_Cancel, LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
            if (_isCanceled) {
                // Stops the service download, so DownloadFirmAsync returns and DownloadFirmware
                // sees _isCanceled as true and aborts.
                PrinterService.Instance.CancelDownloadFirm();
            }
            // Signaled again after both answers. After No, _isCanceled stays false and the
            // download result is handled as usual.
            _notProcessingCancel.Set();
        }

        /// <summary>
        /// ファームウェア更新処理実行
        /// </summary>
        private async Task<FirmupResultType> FirmupProcessAsync()
        {
            // Starts as GeneralError, so any path that does not assign a result reports a general
            // error.
            FirmupResultType firmupResult = FirmupResultType.GeneralError;
            try {
                // 接続
                var connectResult = await ConnectToPrinter();
                // A failed connection skips the version check. The finally block below still runs
                // DisconnectFromWifi.
                if (connectResult != ConnectToWifiResultType.Success) {
                    return ConvertToFirmupResultType(connectResult);
                }
                // 再取得
                if (await PrinterService.Instance.UpdateAsync()) {
                    var printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
                    // Latest means no transfer is needed, Old starts the transfer, and every other
                    // status becomes GeneralError.
                    switch (PrinterService.Instance.CompareFirmVersion(printerType)) {
                        case PrinterFirmupServiceConstants.FirmupStatus.Latest:
                            firmupResult = FirmupResultType.NotRequiredFirmupError;
                            break;
                        case PrinterFirmupServiceConstants.FirmupStatus.Old:
                            // 転送処理開始
                            long taskId = -1;
                            try {
                                taskId = AppInfo.BeginBackgroundTask();
                                AppInfo.SetKeepScreen(true);
                                // Same timeout pattern as the download, except that Elapsed calls
                                // CancelTransferFirm.
                                using (Timer timeoutTimer = new Timer(FirmupTimeoutInterval)) {
                                    timeoutTimer.Elapsed += (sender, e) => PrinterService.Instance.CancelTransferFirm();
                                    timeoutTimer.Start();
                                    // An exception here or anywhere in this method, including from
                                    // the service calls, is caught below and becomes GeneralError.
                                    firmupResult = await PrinterService.Instance.FirmupAsync(_firmupData.FirmwareFilePath, ProgressCallback);
                                    timeoutTimer.Stop();
                                }
                            } finally {
                                AppInfo.SetKeepScreen(false);
                                AppInfo.EndBackgroundTask(taskId);
                            }
                            break;
                        case PrinterFirmupServiceConstants.FirmupStatus.ConnectionError:
                        case PrinterFirmupServiceConstants.FirmupStatus.None:
                        default:
                            firmupResult = FirmupResultType.GeneralError;
                            break;
                    }
                } else {
                    firmupResult = FirmupResultType.Disconnected;
                }
            } catch (Exception e) {
                // The exception is logged and not rethrown; the caller only sees the result value.
                DebugLog.Error(this, e);
                firmupResult = FirmupResultType.GeneralError;
            } finally {
                // Runs on every path, including the early return after a failed connection, so the
                // printer Wi-Fi is released.
                await DisconnectFromWifi();
            }
            return firmupResult;
        }

        /// <summary>
        /// ファームウェア更新処理結果
        /// </summary>
        /// <param name="result">ファームウェア更新処理結果</param>
        private async Task FirmupCompleted(FirmupResultType result)
        {
            switch (result) {
                // ダウンロード成功
                case FirmupResultType.Success:
                    // ログ送信
                    AnalystLogger.SendLogAnalystFirmup(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
                    SwitchCompleted();
                    break;

                // 転送不要
                case FirmupResultType.NotRequiredFirmupError:
                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Not_Required + Environment.NewLine + Environment.NewLine + LocalizeStrings.ms_Firmup_Cancel, LocalizeStrings.gl_OK);
                    // The printer already has this firmware, so the downloaded file is deleted and
                    // the details dropped before leaving the page, since Mode is Transferring and
                    // falls to base.OnBack.
                    PrinterService.Instance.DeleteFirmwareFile(_firmupData);
                    _firmupData = null;
                    OnBack();
                    break;

                // 接続切れ
                // ユーザーキャンセル
                // 処理中
                case FirmupResultType.Disconnected:
                case FirmupResultType.Cancel:
                case FirmupResultType.Busy:
                    // Stop aborts the update. Retry runs SwitchTransferring again, which
                    // reconnects and transfers again, nesting one more await for each retry.
                    if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Connection_Error, LocalizeStrings.ms_Stop, LocalizeStrings.ms_Retry)) {
                        Abort();
                    } else {
                        await SwitchTransferring();
                    }
                    break;

                // バッテリー切れ
                case FirmupResultType.BatteryError:
                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Battery_Error, LocalizeStrings.gl_OK);
                    OnBack();
                    break;

                // ローカル通信許可がない
                case FirmupResultType.LocalNetworkDenied:
                    // Lets the user open the OS settings to allow local network access, then
                    // leaves the page.
                    await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
                    OnBack();
                    break;

                // その他エラー
                case FirmupResultType.GeneralError:
                default:
                    // Any other result shows the transfer error and leaves the page.
                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Transfer_Error, LocalizeStrings.gl_OK);
                    OnBack();
                    break;
            }
        }

        /// <summary>
        /// プリンターに接続
        /// </summary>
        private async Task<ConnectToWifiResultType> ConnectToPrinter()
        {
            // Returned only if ConnectToWifiAsync throws before assigning a result; the exception
            // then reaches FirmupProcessAsync.
            ConnectToWifiResultType connectResult = ConnectToWifiResultType.Faild;
            _network = new Network();

            // パーミッション要求
            if (Device.RuntimePlatform == Device.Android) {
                // Android only: refusing Wi-Fi access returns Canceled, which becomes Cancel and
                // leads to the connection error dialog.
                if (!await UIUtils.AccessWifi()) {
                    return ConnectToWifiResultType.Canceled;
                }
                // When Wi-Fi is off, the message depends on whether it can be turned on
                // automatically. The connection attempt goes ahead in both cases.
                if (!_network.IsEnableWifi()) {
                    if (_network.IsAutoEnableWifi()) {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_WiFi, LocalizeStrings.gl_OK);
                    } else {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi, LocalizeStrings.gl_OK);
                    }
                }
            }
            long taskId = -1;
            try {
                taskId = AppInfo.BeginBackgroundTask();
                AppInfo.SetKeepScreen(true);
                // The progress dialog covers only the connection attempt, and the finally block
                // always dismisses it, even when the attempt throws.
                await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.gl_Firmup_Connect_Printer, null, false);
                connectResult = await ConnectToWifiAsync();
            } finally {
                await NavigationService.Instance.DissmissProgressDialog(false);
                AppInfo.SetKeepScreen(false);
                AppInfo.EndBackgroundTask(taskId);
            }
            return connectResult;
        }

        /// <summary>
        /// ファームウェア関連処理進捗コールバック
        /// </summary>
        /// <param name="progress">ダウンロード進捗</param>
        private void ProgressCallback(double progress)
        {
            // The service can report progress from a background thread, so the value is posted to
            // the main thread before it updates the bound property. It is passed on unchanged.
            Device.BeginInvokeOnMainThread(() => {
                Progress = progress;
            });
        }

        /// <summary>
        /// URL(file:///*.html#)へ変換
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static Uri ConvertLocaleUrl(string filePath)
        {
            // Builds a file URL from the escaped path and uses the lowercased locale identifier as
            // the fragment, so JA becomes #ja.
            return new UriBuilder {
                Scheme = "file:",
                Path = Uri.EscapeUriString(filePath),
                Fragment = LocalizeStrings.LocaleIdentifer.ToLower()
            }.Uri;
        }

        /// <summary>
        /// プリンター接続
        /// </summary>
        /// <returns>ConnectToWifiResultType</returns>
        private async Task<ConnectToWifiResultType> ConnectToWifiAsync()
        {
            var printerData = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
            ConnectToWifiResultType connectResult;
            // A connection is made only when NeedsConnect says one is needed for the printer SSID;
            // otherwise the current connection counts as a success.
            if (_network.NeedsConnect(printerData.Ssid)) {
                connectResult = await _network.ConnectToWifiAsync(printerData.Ssid, printerData.Password, printerData.SecurityType, printerData.MacAddress);
                DebugLog.Info(this, $"ConnectToWifi {connectResult}");
            } else {
                connectResult = ConnectToWifiResultType.Success;
            }

            // ローカルネットワーク通信
            if (connectResult == ConnectToWifiResultType.Success) {
                // Sends traffic through Wi-Fi first and then asks for local network permission
                // using the host IP. A refusal turns the success into LocalNetworkDenied.
                await _network.SetNetworkPriorityToWifi();
                var localHostIpAddr = _network.GetHostIpAddress();
                if (!_network.RequestLocalNetworkPermission(localHostIpAddr)) {
                    connectResult = ConnectToWifiResultType.LocalNetworkDenied;
                }
            }
            return connectResult;
        }

        /// <summary>
        /// プリンターとの接続解除
        /// </summary>
        private async Task DisconnectFromWifi()
        {
            // The null check makes a call without a connection do nothing, and clearing _network
            // afterwards makes a second call do nothing too. Network priority is restored before
            // the SSID is disconnected.
            if (_network != null) {
                var printerData = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
                await _network.SetNetworkPriorityToDefault();
                _network.DisconnectFromWifi(printerData.Ssid);
                _network = null;
                DebugLog.Info(this, "DisconnectFromWifi");
            }
        }

        /// <summary>
        /// FirmupResultTypeへ変換
        /// </summary>
        /// <param name="connectResult"></param>
        /// <returns></returns>
        private FirmupResultType ConvertToFirmupResultType(ConnectToWifiResultType connectResult)
        {
            // Canceled becomes Cancel, LocalNetworkDenied is passed through, and Faild or any
            // other value becomes Disconnected. The shown caller only passes results other than
            // Success.
            switch (connectResult) {
                case ConnectToWifiResultType.Success:
                    return FirmupResultType.Success;
                case ConnectToWifiResultType.Canceled:
                    return FirmupResultType.Cancel;
                case ConnectToWifiResultType.LocalNetworkDenied:
                    return FirmupResultType.LocalNetworkDenied;
                default:
                    return FirmupResultType.Disconnected;
            }
        }
    }
}
