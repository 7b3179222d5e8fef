/*
 * Runs one print job and shows its progress on a bound screen. The first OnAppearing may warn
 * about Wi-Fi on Android, then calls ExecutePrintCommand. That method connects to the printer's
 * Wi-Fi, calls PrinterService.PrintAsync with a status callback chosen by printer type, and
 * disconnects. It then picks a finish layout, navigates back, or offers to restart from the next
 * page. The two callbacks turn each PrinterStatus into StatusMessage, Progress, visibility flags,
 * the battery icon and ProgressState. Shared fields link the stages: _isCanceled drops late
 * callbacks, _lastProgressPageNo feeds the restart and analytics, and Initialize must supply the
 * images before OnAppearing starts printing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Controls;

using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages {

	/// <summary>
	/// Every printer-specific branch reads CurrentPrinterType from
	/// ApplicationCurrentViewModel.PrinterViewModel when it runs rather than caching it. The
	/// constructor, the callbacks and the finish handling therefore each act on the type that is
	/// current at that call.
	/// </summary>
	public class PrintProgressViewModel : ApplicationViewModelBase {

		#region Constant

		/// <summary>
		/// Initialize reads this key and the settings key with the dictionary indexer, so a
		/// dictionary passed as the parameter must contain both keys even when a value is null.
		/// </summary>
		public const string InitializeParamPrintImagesKey = "PrintImagesKey";

		public const string InitializeParamPrintSettingsKey = "PrintSettingsKey";

		#endregion


		#region Member

		/// <summary>
		/// Holds a PrintProgressStateType value cast to int; it starts at 0 (None), and after
		/// construction only the Show...Layout methods write it.
		/// </summary>
		private int _progressState;

		private string _statusMessage;

		private string _detailMessage;

		private bool _isDetailMessageVisible;

		private string _pageProgressMessage;

		private bool _isVisiblePageProgressMessage;

		private ImageSource _batteryIconSource;

		private bool _batteryIconVisible;

		private PrintProgressView.ProgressType _progress;

		private bool _isVisiblePrintingProgress;

		private string _sendingProgressMessage;

		private bool _isVisibleSendingProgressMessage;

		/// <summary>
		/// Becomes true only when ShowPauseLayout gets the firmware-update text for an unknown ink
		/// cassette; every other pause sets it back to false.
		/// </summary>
		private bool _unresumablePause;

		/// <summary>
		/// UseFirmupMessageAtUnknownInkCassetteError compares the connected QX10's ExtFirmVersion
		/// with this value for exact equality.
		/// </summary>
		private readonly Version UseFirmupMessageAtUnknownInkCassetteErrorQX10Version = new Version("1.0.0.0");

		private AsyncDelegateCommand _onOkCommand;

		private AsyncDelegateCommand _onReturnableErrorResumePrintCommand;

		private DelegateCommand _onCancelCommand;

		/// <summary>
		/// Its Count is compared with PrintResult.PrintedPage after a background end to decide
		/// whether pages remain to be printed.
		/// </summary>
		private List<HistoryImage> _printImages;

		private List<PrintAttributes> _printSettings;

		/// <summary>
		/// Makes OnAppearing start printing only once per instance, even if the page appears again.
		/// </summary>
		private bool _isFirstAppear = true;

		/// <summary>
		/// Set when a background end leaves pages unprinted. ExecutePrintCommand reads it after the
		/// job to show the restart prompt, and RestartPrintAsync clears it first so the prompt is
		/// not shown twice.
		/// </summary>
		private bool _isOnResumeRestartPrint;

		/// <summary>
		/// Pages printed according to the last PrintAsync result. A restart begins at this value
		/// plus one, and analytics sends it as num_print_paper_cnt.
		/// </summary>
		private int _lastProgressPageNo;

		/// <summary>
		/// Set by OnCancelCommand and reset at the start of each run. While it is true, both status
		/// callbacks return early and the cancel command is disabled.
		/// </summary>
		private bool _isCanceled;

		/// <summary>
		/// Created by ConnectToWifiAsync and set back to null by DisconnectFromWifi. Null means
		/// there is no connection to undo, so a second disconnect does nothing.
		/// </summary>
		private Network _network;

		/// <summary>
		/// Zero outside a run. ExecutePrintCommand begins a background task only when this is 0,
		/// then ends it and resets the field to 0 after the Wi-Fi work.
		/// </summary>
		private long _taskId;

		/// <summary>
		/// A 0/1 latch: once a status counts as a recoverable error it stays 1 for the life of this
		/// instance, including across restarts.
		/// </summary>
		private int _analystPrintRecoverErr;

		/// <summary>
		/// Set to 1 when a run ends with Disconnected, LowBatteryEnd, NotReturnableErrorEnd or
		/// GeneralError, and never reset.
		/// </summary>
		private int _analystPrintUnRecoverErr;

		/// <summary>
		/// Print is both the field's default and the enum's only member, so OnBackWithSendLogs
		/// sends the print analytics on every call.
		/// </summary>
		private FinishFunctionType _finishFunction;

		/// <summary>
		/// Read by CanReturnableErrorResumePrintCommand; only the QX10 callback changes it, and
		/// that callback raises CanExecuteChanged right after.
		/// </summary>
		private bool _canReturnableErrorResumePrint;

		/// <summary>
		/// Non-null only from a successful Wi-Fi connect until PrintAsync returns. OnCancelCommand
		/// cancels it through a null-conditional call, so a cancel outside that window skips this
		/// step.
		/// </summary>
		private CancellationTokenSource _printPrepareCancelSource;
		
		#endregion


		#region Enum, Struct, Subclass

		/// <summary>
		/// Members keep default numbering from None = 0 to Finish = 6; ProgressState stores these
		/// numbers as int.
		/// </summary>
		public enum PrintProgressStateType {

			None,

			Indiator,

			Progress,

			Warning,

			Pause,

			Resume,

			Finish

		}

		/// <summary>
		/// The states as PrintProgressPage names them when it picks its frame, with the values of
		/// PrintProgressStateType in the same order.
		/// </summary>
		public enum PrintProgressState {
			Indicating = PrintProgressStateType.Indiator,
			Printing = PrintProgressStateType.Progress,
			PrintError = PrintProgressStateType.Warning,
			Paused = PrintProgressStateType.Pause,
			Finished = PrintProgressStateType.Resume,
			Calcel = PrintProgressStateType.Finish
		}

		/// <summary>
		/// Has a single member; ShowFinishLayout stores it and OnBackWithSendLogs switches on it.
		/// </summary>
		private enum FinishFunctionType {

			Print

		}

		#endregion


		#region Public Property
		
		public int ProgressState {
			get {
				return this._progressState;
			}
			set {
				this.SetProperty(ref this._progressState, value);
			}
		}

		public string StatusMessage {
			get {
				return this._statusMessage;
			}
			set {
				this.SetProperty(ref this._statusMessage, value);
			}
		}

		public string DetailMessage {
			get {
				return this._detailMessage;
			}
			set {
				this.SetProperty(ref this._detailMessage, value);
			}
		}

		public bool IsDetailMessageVisible {
			get {
				return this._isDetailMessageVisible;
			}
			set {
				this.SetProperty(ref this._isDetailMessageVisible, value);
			}
		}

		public string PageProgressMessage {
			get {
				return this._pageProgressMessage;
			}
			set {
				this.SetProperty(ref this._pageProgressMessage, value);
			}
		}

		public bool IsVisiblePageProgressMessage {
			get {
				return this._isVisiblePageProgressMessage;
			}
			set {
				this.SetProperty(ref this._isVisiblePageProgressMessage, value);
			}
		}

		/// <summary>
		/// Always set through ImageSource.FromFile with a bundled file name; which file is used
		/// depends on the battery level or power source in the latest status.
		/// </summary>
		public ImageSource BatteryIconSurce {
			get {
				return this._batteryIconSource;
			}
			set {
				this.SetProperty(ref this._batteryIconSource, value);
			}
		}

		public bool BatteryIconVisible {
			get {
				return this._batteryIconVisible;
			}
			set {
				this.SetProperty(ref this._batteryIconVisible, value);
			}
		}

		public PrintProgressView.ProgressType Progress {
			get {
				return this._progress;
			}
			set {
				this.SetProperty(ref this._progress, value);
			}
		}

		public bool IsVisiblePrintingProgress {
			get {
				return this._isVisiblePrintingProgress;
			}
			set {
				this.SetProperty(ref this._isVisiblePrintingProgress, value);
			}
		}

		public string SendingProgressMessage {
			get {
				return this._sendingProgressMessage;
			}
			set {
				this.SetProperty(ref this._sendingProgressMessage, value);
			}
		}

		public bool IsVisibleSendingProgressMessage {
			get {
				return this._isVisibleSendingProgressMessage;
			}
			set {
				this.SetProperty(ref this._isVisibleSendingProgressMessage, value);
			}
		}

		public bool UnresumablePause {
			get {
				return this._unresumablePause;
			}
			set {
				this.SetProperty(ref this._unresumablePause, value);
			}
		}

		public AsyncDelegateCommand OnOk {
			get {
				if (this._onOkCommand == null) {
					this._onOkCommand = new AsyncDelegateCommand(this.OnOkCommand);
				}
				return this._onOkCommand;
			}
		}

		/// <summary>
		/// Created lazily with a CanExecute check, so the resume button follows
		/// _canReturnableErrorResumePrint. That flag is true only after a QX10 ResumeWaiting
		/// status.
		/// </summary>
		public AsyncDelegateCommand OnReturnableErrorResumePrint {
			get {
				if (this._onReturnableErrorResumePrintCommand == null) {
					this._onReturnableErrorResumePrintCommand = new AsyncDelegateCommand(this.OnReturnableErrorResumePrintCommand, this.CanReturnableErrorResumePrintCommand);
				}
				return this._onReturnableErrorResumePrintCommand;
			}
		}

		/// <summary>
		/// Enabled until the first cancel of a run sets _isCanceled; the next ExecutePrintCommand
		/// resets the flag and raises CanExecuteChanged to enable it again.
		/// </summary>
		public DelegateCommand OnCancel {
			get {
				if (this._onCancelCommand == null) {
					this._onCancelCommand = new DelegateCommand(this.OnCancelCommand, this.CanCancelCommand);
				}
				return this._onCancelCommand;
			}
		}

		#endregion


		#region Public Method

		/// <summary>
		/// InitProgressMessage returns false for any printer type other than QX10 or CP2ndG, and
		/// the constructor then throws, so the object can only be built while one of those two
		/// types is current. The battery icon starts as the unknown image, hidden.
		/// </summary>
		public PrintProgressViewModel() {
			this.ProgressState = 0;
			if (this.InitProgressMessage() == false) {
				throw new Exception();
			}

			this.BatteryIconSurce = ImageSource.FromFile("img_print_battery_unknown.png");
			this.BatteryIconVisible = false;
		}

		/// <summary>
		/// Only a Dictionary&lt;string, object&gt; parameter is read; a null value leaves the
		/// matching list unassigned, and any other parameter type is ignored.
		/// </summary>
		public override void Initialize(object param) {
			base.Initialize(param);

			// 印刷データ情報の取得

			if (param != null) {
				// IsAssignableFrom is also true for subclasses of Dictionary<string, object>, so
				// the direct cast below succeeds for them too.
				if (typeof(Dictionary<string, object>).IsAssignableFrom(param.GetType())) {
					var dict = (Dictionary<string, object>)param;
					if (dict[PrintProgressViewModel.InitializeParamPrintImagesKey] != null) {
						this._printImages = (List<HistoryImage>)dict[PrintProgressViewModel.InitializeParamPrintImagesKey];
					}
					if (dict[PrintProgressViewModel.InitializeParamPrintSettingsKey] != null) {
						this._printSettings = (List<PrintAttributes>)dict[PrintProgressViewModel.InitializeParamPrintSettingsKey];
					}
				}
			}
		}

		#endregion


		#region Life Cycle

		/// <summary>
		/// The print starts through Task.Run followed by BeginInvokeOnMainThread, so the alerts and
		/// the start of ExecutePrintCommand run on the main thread after OnAppearing has returned.
		/// </summary>
		public override void OnAppearing() {
			base.OnAppearing();

			if (this._isFirstAppear == true) {
				this._isFirstAppear = false;
				Task.Run(() => {
					Device.BeginInvokeOnMainThread(async () => {
						this._isOnResumeRestartPrint = false;

						// ここで印刷を開始
						var network = new Network();
						// On Android with Wi-Fi off, the text depends on whether the app can turn
						// Wi-Fi on itself. The alert is awaited, so printing begins only after the
						// user dismisses it.
						if (Device.RuntimePlatform == Device.Android && !network.IsEnableWifi()) {
							if (network.IsAutoEnableWifi()) {
								await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_WiFi, LocalizeStrings.gl_OK);
							} else {
								await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi, LocalizeStrings.gl_OK);
							}
						}
						await this.ExecutePrintCommand();
					});
				});
			}
		}

		public override bool? OnBackButtonPressed() {
			return true;
		}

		/// <summary>
		/// Forwards sleep to PrinterService before the base handler; OnResume forwards after the
		/// base handler.
		/// </summary>
		public override void OnSleep() {
			PrinterService.Instance.OnSleep();
			base.OnSleep();
		}

		public override async void OnResume() {
			base.OnResume();
			PrinterService.Instance.OnResume();
		}

		#endregion


		#region Public Method

		/// <summary>
		/// Status callback passed to PrintAsync for QX10. Pause statuses show the pause frame,
		/// ReturnableError shows the warning frame, and NotReturnableError or LowBattery show the
		/// stop message. Every other status updates the text, colour stage and page counter.
		/// Battery and the recoverable-error latch are updated for every status that passes the
		/// cancel check.
		/// </summary>
		public void OnUpdatePrintStatusQX10(PrinterStatus status) {

			// After a cancel every update is dropped, battery included, so the canceling layout is
			// not overwritten by late statuses.
			if (this._isCanceled == true) {
				return;
			}
			
			// ErrorPausing and ResumeWaiting both show the pause frame, but only ResumeWaiting
			// enables the resume command.
			if (status.Status == PrinterStatus.StatusType.ErrorPausing || status.Status == PrinterStatus.StatusType.ResumeWaiting) {

				if (status.Status == PrinterStatus.StatusType.ResumeWaiting) {
					this._canReturnableErrorResumePrint = true;
				} else {
					this._canReturnableErrorResumePrint = false;
				}
				this.OnReturnableErrorResumePrint.RaiseCanExecuteChanged();
				this.ShowPauseLayout(status.ReturnableError);

			} else if (
				status.Status == PrinterStatus.StatusType.ReturnableError
			){

				// ShowWarningLayout changes nothing when ReturnableError is None, so the screen
				// keeps its previous frame in that case.
				this.ShowWarningLayout(status.ReturnableError);

			} else if(
				status.Status == PrinterStatus.StatusType.NotReturnableError ||
				status.Status == PrinterStatus.StatusType.LowBattery
			) {
				// 印刷終了に画面遷移しない場合の処理
				
				this.ShowCancelingProgressLayout(LocalizeStrings.ms_Stop_Print);

			} else {
				// 動的ステータス処理

				switch (status.Status) {
					// These connection states keep the current frame and show only the Prepare
					// progress with a message; PrintPrepare, Printing and HeatWaiting also switch
					// to the progress frame.
					case PrinterStatus.StatusType.NoConnect:
						this.StatusMessage = LocalizeStrings.ms_Preparing;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.Connecting:
						this.StatusMessage = LocalizeStrings.ms_Connect_Printer;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.Busy:
						this.StatusMessage = LocalizeStrings.ms_Printer_Busy;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.NotFound:
						this.StatusMessage = PrinterService.GetPrinterNotFoundMessage(PrinterTypeConstans.PrinterType.PrinterType_QX10);
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.PrintPrepare:
						this.StatusMessage = LocalizeStrings.ms_Creating_PrintImage;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						this.ShowProgressLayout();
						break;
					case PrinterStatus.StatusType.Printing:
						this.StatusMessage = LocalizeStrings.ms_Printing;
						this.UpdateProgress(status.Progress);
						this.ShowProgressLayout();
						break;
					case PrinterStatus.StatusType.HeatWaiting:
						this.StatusMessage = LocalizeStrings.ms_Cool_Down;
						this.UpdateProgress(status.Progress);
						this.ShowProgressLayout();
						break;
				}

				// Runs for every status that reaches the else branch, including ones the switch
				// has no case for. For QX10 it counts sent pages (SendingDataPageNum), not printed
				// pages; for example, 2 sent of 5 passes 2 and 5 to ms_Progress_Page.
				this.PageProgressMessage = String.Format(LocalizeStrings.ms_Progress_Page, status.SendingDataPageNum, status.TotalPageNum);
			}

			// バッテリ情報
			var batteryIconSource = "";
			// Levels 0 to 3 and LevelUnknown show an icon. None, Level4 and any other value hide
			// the icon but still load the unknown image.
			switch (status.BatteryLevel) {
				case PrinterConstants.BatteryLevelType.Level0:
					batteryIconSource = "img_print_battery_qx_level_0.png";
					this.BatteryIconVisible = true;
					break;
				case PrinterConstants.BatteryLevelType.Level1:
					batteryIconSource = "img_print_battery_qx_level_1.png";
					this.BatteryIconVisible = true;
					break;
				case PrinterConstants.BatteryLevelType.Level2:
					batteryIconSource = "img_print_battery_qx_level_2.png";
					this.BatteryIconVisible = true;
					break;
				case PrinterConstants.BatteryLevelType.Level3:
					batteryIconSource = "img_print_battery_qx_level_3.png";
					this.BatteryIconVisible = true;
					break;
				case PrinterConstants.BatteryLevelType.LevelUnknown:
					batteryIconSource = "img_print_battery_unknown.png";
					this.BatteryIconVisible = true;
					break;
				case PrinterConstants.BatteryLevelType.None:
				case PrinterConstants.BatteryLevelType.Level4:
				default:
					batteryIconSource = "img_print_battery_unknown.png";
					this.BatteryIconVisible = false;
					break;
			}
			this.BatteryIconSurce = ImageSource.FromFile(batteryIconSource);
			
			// Checked only while still 0, so one recoverable error in a job is enough to report 1.
			if (this._analystPrintRecoverErr == 0) {
				this._analystPrintRecoverErr = AnalystLogger.IsRecoverErr(status)==true?1:0;
			}
		}

		/// <summary>
		/// Status callback passed to PrintAsync for CP2ndG. Unlike QX10, ErrorPausing shows the
		/// warning frame rather than the pause frame, and a Finish status shows the finish layout.
		/// Each dynamic status also sets the three progress-visibility flags, and adapter power
		/// wins over the battery level.
		/// </summary>
		public void OnUpdatePrintStatusCP2ndG(PrinterStatus status) {

			if (this._isCanceled == true) {
				return;
			}
			
			if (status.Status == PrinterStatus.StatusType.ErrorPausing) {

				DebugLog.Info(null, $"UpdateUI : ErorPausing");

				this.ShowWarningLayout(status.ReturnableError);

			} else if (
				status.Status == PrinterStatus.StatusType.ReturnableError
			){
				
				DebugLog.Info(null, $"UpdateUI : ReturnableError");

				this.ShowWarningLayout(status.ReturnableError);

			} else if(
				status.Status == PrinterStatus.StatusType.NotReturnableError
			) {

				DebugLog.Info(null, $"UpdateUI : NotReturnableError");

				// エラーにより印刷終了
				this.ShowCancelingProgressLayout(LocalizeStrings.ms_Stop_Print);
			} else if(
				status.Status == PrinterStatus.StatusType.Finish
			) {

				// Shows ms_Print_Start with a null detail, which hides the detail line, and
				// records Print as the finish function.
				DebugLog.Info(null, $"UpdateUI : Finish");
				
				// 完了ステータスからの印刷終了
				this.ShowFinishLayout(LocalizeStrings.ms_Print_Start, null, FinishFunctionType.Print);

			} else {
				// 動的ステータス処理
				switch (status.Status) {
					// Before printing starts, the colour bar, page counter and sending counter are
					// all hidden.
					case PrinterStatus.StatusType.NoConnect:
						this.StatusMessage = LocalizeStrings.ms_Preparing;
						this.IsVisiblePrintingProgress = false;
						this.IsVisiblePageProgressMessage = false;
						this.IsVisibleSendingProgressMessage = false;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.Connecting:
						this.StatusMessage = LocalizeStrings.ms_Connect_Printer;
						this.IsVisiblePrintingProgress = false;
						this.IsVisiblePageProgressMessage = false;
						this.IsVisibleSendingProgressMessage = false;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.Busy:
						this.StatusMessage = LocalizeStrings.ms_Printer_Busy;
						this.IsVisiblePrintingProgress = false;
						this.IsVisiblePageProgressMessage = false;
						this.IsVisibleSendingProgressMessage = false;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.NotFound:
						this.StatusMessage = PrinterService.GetPrinterNotFoundMessage(PrinterTypeConstans.PrinterType.PrinterType_CP2ndG);
						this.IsVisiblePrintingProgress = false;
						this.IsVisiblePageProgressMessage = false;
						this.IsVisibleSendingProgressMessage = false;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.PrintPrepare:
						this.StatusMessage = LocalizeStrings.ms_Preparing;
						this.IsVisiblePrintingProgress = false;
						this.IsVisiblePageProgressMessage = false;
						this.IsVisibleSendingProgressMessage = false;
						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
						break;
					case PrinterStatus.StatusType.Printing:
						// None and SendingPrintData show the sending text with the bar and page
						// counter hidden. The sending counter is turned on only for
						// SendingPrintData; for None it keeps its earlier visibility. Any colour
						// stage shows all three.
						if (status.Progress == PrinterStatus.PrintingProgressType.None || status.Progress == PrinterStatus.PrintingProgressType.SendingPrintData) {
							this.StatusMessage = LocalizeStrings.ms_Print_Sending;
							this.IsVisiblePrintingProgress = false;
							this.IsVisiblePageProgressMessage = false;
							if (status.Progress == PrinterStatus.PrintingProgressType.SendingPrintData) {
								this.IsVisibleSendingProgressMessage = true;
							}
						} else {
							this.StatusMessage = LocalizeStrings.ms_Printing;
							this.IsVisiblePrintingProgress = true;
							this.IsVisiblePageProgressMessage = true;
							this.IsVisibleSendingProgressMessage = true;
						}
						// UpdateProgress maps SendingPrintData to the Prepare animation and None
						// to no progress.
						this.UpdateProgress(status.Progress);

						this.ShowProgressLayout();
						break;
					case PrinterStatus.StatusType.HeatWaiting:
						this.StatusMessage = LocalizeStrings.ms_Cool_Down;
						this.IsVisiblePrintingProgress = true;
						this.IsVisiblePageProgressMessage = true;
						this.IsVisibleSendingProgressMessage = true;
						this.UpdateProgress(status.Progress);
						this.ShowProgressLayout();
						break;
				}
				// The page counter uses PrintingPageNum. The sending counter's wording depends on
				// the bar: with the bar hidden (sending) it uses ms_Progress_Page, with the bar
				// visible (for example at stage Yellow) it uses ms_Progress_Page_Sent.
				this.PageProgressMessage = String.Format(LocalizeStrings.ms_Progress_Page, status.PrintingPageNum, status.TotalPageNum);
				if (this.IsVisiblePrintingProgress == false) {
					this.SendingProgressMessage = String.Format(LocalizeStrings.ms_Progress_Page, status.SendingDataPageNum, status.TotalPageNum);
				} else {
					this.SendingProgressMessage = String.Format(LocalizeStrings.ms_Progress_Page_Sent, status.SendingDataPageNum, status.TotalPageNum);
				}
			}

			// バッテリ情報
			var batteryIconSource = "";
			// When the printer reports adapter power, the adapter icon is shown and the battery
			// level is not read.
			if (status.PowerInfo == PrinterConstants.PowerInfoType.Adapter) {
				batteryIconSource = "img_print_battery_cp_adapter.png";
				this.BatteryIconVisible = true;
			} else {
				// Unlike QX10, Level4 has its own visible icon here; only None and unlisted values
				// hide it.
				switch (status.BatteryLevel) {
					case PrinterConstants.BatteryLevelType.Level0:
						batteryIconSource = "img_print_battery_cp_level_0.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.Level1:
						batteryIconSource = "img_print_battery_cp_level_1.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.Level2:
						batteryIconSource = "img_print_battery_cp_level_2.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.Level3:
						batteryIconSource = "img_print_battery_cp_level_3.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.Level4:
						batteryIconSource = "img_print_battery_cp_level_4.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.LevelUnknown:
						batteryIconSource = "img_print_battery_unknown.png";
						this.BatteryIconVisible = true;
						break;
					case PrinterConstants.BatteryLevelType.None:
					default:
						batteryIconSource = "img_print_battery_unknown.png";
						this.BatteryIconVisible = false;
						break;
				}
			}
			this.BatteryIconSurce = ImageSource.FromFile(batteryIconSource);

			if (this._analystPrintRecoverErr == 0) {
				this._analystPrintRecoverErr = AnalystLogger.IsRecoverErr(status)==true?1:0;
			}
		}
		#endregion


		#region Command

		/// <summary>
		/// Runs one print pass: it begins the background task, shows the indicator, then off the
		/// main thread connects to Wi-Fi, prints and disconnects. It then ends the background task
		/// and, back on the main thread, acts on the result. isRestart and startPageNo go unchanged
		/// to PrintAsync.
		/// </summary>
		private async Task ExecutePrintCommand(bool isRestart = false, int startPageNo = 0) {

			// バックグラウンド処理の開始
			if (this._taskId == 0) {
				// Keeps the app running in the background and the screen on for the whole pass;
				// both are undone after Task.Run completes.
				this._taskId = AppInfo.BeginBackgroundTask(null);
				AppInfo.SetKeepScreen(true);
			}

			// The lambda below captures this object and replaces or changes its Result; the
			// main-thread block reads it after the await.
			var printResult = new PrinterPrintResult();

			// 準備中インジケータの表示
			this.ShowIndicatorLayout(LocalizeStrings.ms_Connect_Printer);

			// The work runs on a pool thread, so property changes made here and in the callbacks
			// do not come from the main thread.
			await Task.Run(async () => {

				// Clears a cancel left over from an earlier pass and re-enables the cancel
				// command.
				this._isCanceled = false;
				this._onCancelCommand?.RaiseCanExecuteChanged();

				// プリンタ用Wifiへの接続
				switch (await this.ConnectToWifiAsync()) {
					// Only this branch prints; the other branches just set a Result.
					case ConnectToWifiResultType.Success:

						this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);

						// プリント準備キャンセル用Sourceの生成
						this._printPrepareCancelSource = new CancellationTokenSource();

						// ログ出力
						FENLEDEX.Models.Printer.PrinterLogger.WriteFile(await FENLEDEX.Models.Printer.PrinterLogger.GetInfo(this._printPrepareCancelSource));

						// プリンタ情報の更新
						await PrinterService.Instance.UpdateAsync();

						// 印刷処理・各プリンタの印刷メソッドを呼ぶ
						switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
							// The callback is chosen by printer type so that each model's statuses
							// get their own mapping onto the screen.
							case PrinterTypeConstans.PrinterType.PrinterType_QX10: {
								printResult = await PrinterService.Instance.PrintAsync(this._printImages, this._printSettings, isRestart, startPageNo, this.OnUpdatePrintStatusQX10, this._printPrepareCancelSource);
								break;
							}
							case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG: {
								printResult = await PrinterService.Instance.PrintAsync(this._printImages, this._printSettings, isRestart, startPageNo, this.OnUpdatePrintStatusCP2ndG, this._printPrepareCancelSource);
								break;
							}
							// Clears the cancel source before throwing, so OnCancelCommand has
							// nothing to cancel once the exception leaves the awaited Task.Run.
							default: {
								this._printPrepareCancelSource = null;
								throw new Exception();
							}
						}
						// Cleared after PrintAsync returns, so a later Cancel does not touch a
						// finished job's source.
						this._printPrepareCancelSource = null;

						// ログに残す印刷済ページ数
						this._lastProgressPageNo = printResult.PrintedPage;
						// 印刷結果ごとの処理
						switch (printResult.Result) {
							// Success and LocalNetworkDenied need no work here; the main-thread
							// block handles them.
							case PrinterConstants.PrintResultType.Success:
								break;
							case PrinterConstants.PrintResultType.LocalNetworkDenied:
								// ローカルネットワークへのアクセスが拒否された時の処理
								break;
							// For example, 5 images with PrintedPage 3 sets the restart flag and
							// resets the progress visibility. With PrintedPage 5 the result
							// becomes Success and is handled as a finished job.
							case PrinterConstants.PrintResultType.BackgroundEnd:
							case PrinterConstants.PrintResultType.BackgroundErrorEnd:
								
								// バックグラウンド終了時に印刷が完了していない場合には印刷再開処理とする
								if (this._printImages.Count > printResult.PrintedPage) {
									// 印刷再開の案内
									this._isOnResumeRestartPrint = true;
									this.InitProgressMessage();
								} else {
									// 印刷完了となっているため、成功時と同じ処理にする
									printResult.Result = PrinterConstants.PrintResultType.Success;
								}
								break;
							// These endings mark the job as having an unrecoverable error for
							// analytics.
							case PrinterConstants.PrintResultType.Disconnected:
							case PrinterConstants.PrintResultType.LowBatteryEnd:
							case PrinterConstants.PrintResultType.NotReturnableErrorEnd:
							case PrinterConstants.PrintResultType.GeneralError:
							
								// 分析用のエラーカウント
								this._analystPrintUnRecoverErr = 1;
								break;
						}
						break;

					// A canceled or denied connection, or any other connect failure, is given its
					// own Result. The disconnect after this switch runs for every connect result.
					case ConnectToWifiResultType.Canceled:
						printResult.Result = PrinterConstants.PrintResultType.ConnectToWifiCanceled;
						break;

					case ConnectToWifiResultType.LocalNetworkDenied:
						printResult.Result = PrinterConstants.PrintResultType.LocalNetworkDenied;
						break;

					default:
						printResult.Result = PrinterConstants.PrintResultType.ConnectToWifiFailed;
						break;
				}

				// プリンタ用Wifiから切断
				await this.DisconnectFromWifi();
			});
			
			// Reached only when Task.Run finishes without an exception, after Wi-Fi has been
			// released.
			AppInfo.SetKeepScreen(false);

			// バックグラウンド処理の終了
			AppInfo.EndBackgroundTask(this._taskId);
			// Reset so the next pass, a restart for example, begins a new background task.
			this._taskId = 0;

			
			// 印刷終了に画面遷移
			Device.BeginInvokeOnMainThread(async () => {
				// True when a branch has already finished or left the screen; this stops the
				// restart prompt below.
				var isNext = false;
				// Success is checked first, so a job that reports Success is treated as finished
				// even if Cancel was pressed. CP2ndG shows its finish layout, while QX10 leaves
				// the screen at once.
				if (printResult.Result == PrinterConstants.PrintResultType.Success) {
					isNext = true;

					// 印刷終了に画面遷移
					switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
						case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG: {
							this.ShowFinishLayoutToPrintResult(printResult);
							break;
						}
						case PrinterTypeConstans.PrinterType.PrinterType_QX10: {
							this.OnBackWithSendLogs();
							break;
						}
					}
				} else if (
					printResult.Result == PrinterConstants.PrintResultType.Cancel ||
					printResult.Result == PrinterConstants.PrintResultType.ConnectToWifiCanceled || this._isCanceled
				) {
					// _isCanceled makes any result other than Success or LocalNetworkDenied count
					// as a cancel; only a canceled Wi-Fi connect also shows an alert before
					// leaving.
					if (printResult.Result == PrinterConstants.PrintResultType.ConnectToWifiCanceled) {
						await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Canceled, LocalizeStrings.gl_OK);
					}
					isNext = true;
					this.OnBackWithSendLogs();
				} else if (printResult.Result == PrinterConstants.PrintResultType.LocalNetworkDenied) {
					// Offers the OS settings for local-network access.
					// ShowFinishLayoutToPrintResult has an empty case for this result, so the
					// screen then simply navigates back.
					await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
					isNext = true;
					this.ShowFinishLayoutToPrintResult(printResult);
					this.OnBackWithSendLogs();
				} else {
					// Other failures, including background ends with pages left, show their finish
					// or resume layout and stay on screen.
					this.ShowFinishLayoutToPrintResult(printResult);
				}

				// For example, BackgroundEnd with 3 of 5 pages printed keeps its Result, shows the
				// resume layout in the else branch, and then asks whether to restart.
				if (this._isOnResumeRestartPrint == true && isNext == false) {
					this.RestartPrintAsync();
				}

			});
		}

		/// <summary>
		/// Asks whether to continue. Yes repeats the Android Wi-Fi alert and runs
		/// ExecutePrintCommand with isRestart true from the next page; with 3 pages printed it
		/// starts at page 4. No leaves the screen and sends the analytics.
		/// </summary>
		private async Task RestartPrintAsync() {

			DebugLog.Start(this);

			// Cleared before the prompt so the end of the restarted pass only prompts again if it
			// sets the flag anew.
			this._isOnResumeRestartPrint = false;

			var isRestart = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Restart_Print, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel);

			if (isRestart == true) {
				// The restart is queued on the main thread, so this method logs its end without
				// waiting for the new pass.
				Device.BeginInvokeOnMainThread(async () => {

					var network = new Network();
					if (Device.RuntimePlatform == Device.Android && !network.IsEnableWifi()) {
						if (network.IsAutoEnableWifi()) {
							await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_WiFi, LocalizeStrings.gl_OK);
						} else {
							await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi, LocalizeStrings.gl_OK);
						}
					}
					await this.ExecutePrintCommand(isRestart, this._lastProgressPageNo + 1);
				});
			} else {
				this.OnBackWithSendLogs();
			}

			DebugLog.End(this);
		}

		#endregion


		#region Command

		/// <summary>
		/// DisconnectFromWifi does nothing if the pass has already released Wi-Fi, so OK is
		/// harmless after a normal end.
		/// </summary>
		private async Task OnOkCommand() {
			await this.DisconnectFromWifi();
			this.OnBackWithSendLogs();
		}

		private bool CanReturnableErrorResumePrintCommand() {
			return this._canReturnableErrorResumePrint;
		}

		private async Task OnReturnableErrorResumePrintCommand() {
			await PrinterService.Instance.ReturnableErrorResumePrintAsync();
		}

		/// <summary>
		/// The flag is set before the cancel calls so that statuses arriving while the printer
		/// stops are dropped by the callbacks. The prepare token, the logger thread and the printer
		/// connection are then stopped in that order.
		/// </summary>
		private void OnCancelCommand() {
			this.ShowCancelingProgressLayout(LocalizeStrings.ms_Canceling);
			this._isCanceled = true;
			this._onCancelCommand?.RaiseCanExecuteChanged();
			
			// プリント準備中のキャンセル
			this._printPrepareCancelSource?.Cancel();
			
			// ログのスレッドのキャンセル
			PrinterLogger.Cancel();

			// プリンタの通信を中断
			PrinterService.Instance.CancelPrint();
		}

		private bool CanCancelCommand() {
			// 印刷中はキャンセルの処理
			if (this._isCanceled == false) {
				return true;
			}
			return false;
		}

		#endregion


		#region Private Method

		/// <summary>
		/// Restores the default network priority, then disconnects from the current printer's SSID.
		/// The field is cleared in every case, so ExecutePrintCommand and OnOkCommand can both call
		/// this.
		/// </summary>
		private async Task DisconnectFromWifi() {
			if (this._network != null) {
				await this._network.SetNetworkPriorityToDefault();
				var printerData = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
				this._network.DisconnectFromWifi(printerData.Ssid);
				DebugLog.Info(this, $"DisconnectFromWifi");
			}
			this._network = null;
		}

		/// <summary>
		/// Stores _network before connecting so DisconnectFromWifi can undo it whatever the result.
		/// It connects only when NeedsConnect says so, and otherwise counts as Success. After a
		/// success it prefers Wi-Fi and asks for local-network permission for the host IP; a
		/// refusal turns the result into LocalNetworkDenied.
		/// </summary>
		private async Task<ConnectToWifiResultType> ConnectToWifiAsync() {

			// プリンタ情報の取得
			var printerData = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);

			this._network = new Network();
			ConnectToWifiResultType connectResult;
			if (this._network.NeedsConnect(printerData.Ssid)) {
				connectResult = await this._network.ConnectToWifiAsync(printerData.Ssid, printerData.Password, printerData.SecurityType, printerData.MacAddress);
				DebugLog.Info(this, $"ConnectToWifi {connectResult}");
			} else {
				connectResult = ConnectToWifiResultType.Success;
			}
			if (connectResult == ConnectToWifiResultType.Success) {
				await this._network.SetNetworkPriorityToWifi();

				var hostIp = this._network.GetHostIpAddress();
				if (this._network.RequestLocalNetworkPermission(hostIp) == false) {
					connectResult = ConnectToWifiResultType.LocalNetworkDenied;
				}
			}
			return connectResult;
		}

		/// <summary>
		/// Picks the finish text for a print result; background ends get the resume layout instead,
		/// and LocalNetworkDenied leaves the screen unchanged.
		/// </summary>
		private void ShowFinishLayoutToPrintResult(PrinterPrintResult result) {

			switch (result.Result) {
				case PrinterConstants.PrintResultType.Disconnected: {
					this.ShowFinishLayout(LocalizeStrings.ms_Printer_Disconnect_Printer);
					break;
				}
				case PrinterConstants.PrintResultType.ConnectToWifiFailed: {
					this.ShowFinishLayout(PrinterService.GetPrinterNotFoundMessage(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType));
					break;
				}
				case PrinterConstants.PrintResultType.NotReturnableErrorEnd: {

					string message;
					// Paper jam, ink, battery and the other listed types get printer-error texts
					// with the print label inserted; Undefined and unknown values fall back to the
					// communication-failure text.
					switch (result.NotReturnableError) {
						case PrinterConstants.NotReturnableErrorType.PaperJam:
							message = String.Format(LocalizeStrings.ms_Printer_Error_Paper_Jam, LocalizeStrings.gl_PrintProgress_Print);
							break;
						case PrinterConstants.NotReturnableErrorType.InkAbnormal:
							message = String.Format(LocalizeStrings.ms_Printer_Error_Ink_Abnormal, LocalizeStrings.gl_PrintProgress_Print);
							break;
						case PrinterConstants.NotReturnableErrorType.Battery:
							message = String.Format(LocalizeStrings.ms_Printer_Error_Battery_Error, LocalizeStrings.gl_PrintProgress_Print);
							break;
						case PrinterConstants.NotReturnableErrorType.None:
						case PrinterConstants.NotReturnableErrorType.Cmd:
						case PrinterConstants.NotReturnableErrorType.Decode:
						case PrinterConstants.NotReturnableErrorType.FirmFile:
						case PrinterConstants.NotReturnableErrorType.Other:
							message = String.Format(LocalizeStrings.ms_Printer_Error_Other_Error, LocalizeStrings.gl_PrintProgress_Print);
							break;
						case PrinterConstants.NotReturnableErrorType.Undefined:
						default:
							message = LocalizeStrings.ms_Printer_Error_Communication_Failed;
							break;
					}

					this.ShowFinishLayout(LocalizeStrings.ms_Stop_Print, message);
					break;
				}
				case PrinterConstants.PrintResultType.LowBatteryEnd: {
					this.ShowFinishLayout(LocalizeStrings.ms_Stop_Print, String.Format(LocalizeStrings.ms_Printer_Error_Low_Battery, LocalizeStrings.gl_PrintProgress_Print));
					break;
				}
				// A background end shows the resume frame rather than the finish frame, so the
				// restart prompt appears over it.
				case PrinterConstants.PrintResultType.BackgroundEnd:
				case PrinterConstants.PrintResultType.BackgroundErrorEnd:

					this.ShowResumeLayout(LocalizeStrings.ms_Printing);

					break;
				case PrinterConstants.PrintResultType.BusyEnd: {
					this.ShowFinishLayout(LocalizeStrings.ms_Printer_Busy_Cancel_Print);
					break;
				}
				case PrinterConstants.PrintResultType.GeneralError: {
					this.ShowFinishLayout(LocalizeStrings.ms_Stop_Print, String.Format(LocalizeStrings.ms_Printer_Error_Other_Error, LocalizeStrings.gl_PrintProgress_Print));
					break;
				}
				// For types other than CP2ndG the empty strings keep the current StatusMessage and
				// hide the detail line.
				case PrinterConstants.PrintResultType.Success: {
					switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
						case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG: {
							// 開始の確認
							this.ShowFinishLayout(LocalizeStrings.ms_Print_Start);
							break;
						}
						default: {
							// このケースに入ることはない
							this.ShowFinishLayout(String.Empty, String.Empty);
							break;
						}
					}
					break;
				}
				case PrinterConstants.PrintResultType.LocalNetworkDenied: {
					// 共通処理でキャッチ
					break;
				}
				// With no arguments the status text stays as it was and the detail line is hidden.
				default: {
					this.ShowFinishLayout();
					break;
				}
			}
		}

		/// <summary>
		/// Overcoat is drawn as Gray; SendingPrintData and Prepare share the Prepare animation;
		/// None and unknown stages show no progress.
		/// </summary>
		private void UpdateProgress(PrinterStatus.PrintingProgressType printingProgress) {
			switch (printingProgress) {
				case PrinterStatus.PrintingProgressType.Yellow:
					this.Progress = PrintProgressView.ProgressType.Yellow;
					break;
				case PrinterStatus.PrintingProgressType.Magenta:
					this.Progress = PrintProgressView.ProgressType.Magenta;
					break;
				case PrinterStatus.PrintingProgressType.Cyan:
					this.Progress = PrintProgressView.ProgressType.Cyan;
					break;
				case PrinterStatus.PrintingProgressType.Overcoat:
					this.Progress = PrintProgressView.ProgressType.Gray;
					break;
				case PrinterStatus.PrintingProgressType.SendingPrintData:
				case PrinterStatus.PrintingProgressType.Prepare:
					this.Progress = PrintProgressView.ProgressType.Prepare;
					break;
				case PrinterStatus.PrintingProgressType.None:
				default:
					this.Progress = PrintProgressView.ProgressType.None;
					break;
			}
		}

		/// <summary>
		/// A null or empty message keeps the previous StatusMessage.
		/// </summary>
		private void ShowIndicatorLayout(string statusMessage = null) {
			if (string.IsNullOrEmpty(statusMessage) == false) {
				this.StatusMessage = statusMessage;
			}

			this.ProgressState = (int)PrintProgressStateType.Indiator;
		}

		private void ShowProgressLayout() {
			this.ProgressState = (int) PrintProgressStateType.Progress;
		}

		/// <summary>
		/// Does nothing for None. The unresumable flag from SetReturnableStatusMessage is discarded
		/// here, so only the pause frame uses it.
		/// </summary>
		private void ShowWarningLayout(PrinterStatus.ReturnableErrorType returnableError) {

			if (returnableError == PrinterStatus.ReturnableErrorType.None) {
				return;
			}

			this.SetReturnableStatusMessage(returnableError, out bool setUnresumable);

			// プログレス表示
			this.ProgressState = (int) PrintProgressStateType.Warning;
		}

		/// <summary>
		/// Does nothing for None; otherwise it sets the text, copies the unresumable flag to
		/// UnresumablePause and shows the pause frame.
		/// </summary>
		private void ShowPauseLayout(PrinterStatus.ReturnableErrorType returnableError) {

			if (returnableError == PrinterStatus.ReturnableErrorType.None) {
				return;
			}

			var isSetUnresumablePause = false;
			this.SetReturnableStatusMessage(returnableError, out isSetUnresumablePause);
			this.UnresumablePause = isSetUnresumablePause;

			// プログレス表示
			this.ProgressState = (int) PrintProgressStateType.Pause;
		}

		/// <summary>
		/// The out value is set to false before any return, so callers always get a value.
		/// PaperNotSet and PaperAbnormal pick the QX or CP text by printer type. For other types,
		/// and for errors without a case, StatusMessage keeps its previous text.
		/// </summary>
		private void SetReturnableStatusMessage(PrinterStatus.ReturnableErrorType returnableError,
			out bool isSetUnresumablePause) {
			
			isSetUnresumablePause = false;

			if (returnableError == PrinterStatus.ReturnableErrorType.None) {
				return;
			}

			switch (returnableError) {
				case PrinterStatus.ReturnableErrorType.InkEnd:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Ink_End;
					break;
				case PrinterStatus.ReturnableErrorType.NoInkCassette:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_No_Ink_Cassette;
					break;
				case PrinterStatus.ReturnableErrorType.UnknownInkCassette:
					// The only path that sets the out value to true.
					if (this.UseFirmupMessageAtUnknownInkCassetteError()) {
						// ファームアップメッセージ用の処理
						this.StatusMessage = LocalizeStrings.ms_Printer_Error_Unknown_Ink_Cassette_firm;
						isSetUnresumablePause = true;
					} else {
						this.StatusMessage = LocalizeStrings.ms_Printer_Error_Unknown_Ink_Cassette;
					}
					break;
				case PrinterStatus.ReturnableErrorType.PaperNotSet:
					switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
						case PrinterTypeConstans.PrinterType.PrinterType_QX10:
							this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_End_QX;
							break;
						case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG:
							this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_End_CP;
							break;
					}
					break;
				case PrinterStatus.ReturnableErrorType.PaperAbnormal:
					switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
						case PrinterTypeConstans.PrinterType.PrinterType_QX10:
							this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_Abnormal_QX;
							break;
						case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG:
							this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_Abnormal_CP;
							break;
					}
					break;
				case PrinterStatus.ReturnableErrorType.PaperFeedSensor:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_Feed_Error;
					break;
				case PrinterStatus.ReturnableErrorType.CoverOpen:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Cover_Open;
					break;
				case PrinterStatus.ReturnableErrorType.PaperPickWait:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_Pick_Wait;
					break;
				// These tray errors reuse the CP paper-end and paper-abnormal texts.
				case PrinterStatus.ReturnableErrorType.NoTray:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_End_CP;
					break;
				case PrinterStatus.ReturnableErrorType.DifferentTraySize:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Paper_Abnormal_CP;
					break;
				case PrinterStatus.ReturnableErrorType.DifferentInkCassetteSize:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Different_Ink_Cassette_Size;
					break;
				case PrinterStatus.ReturnableErrorType.DifferentInkCassetteKind:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Different_Ink_Cassette_Kind;
					break;
				case PrinterStatus.ReturnableErrorType.NoTrayAndNoInkCassette:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_No_Tray_And_Ink_Cassette;
					break;
				case PrinterStatus.ReturnableErrorType.DifferentTrayAndDifferentInkCassette:
					this.StatusMessage = LocalizeStrings.ms_Printer_Error_Different_Tray_And_Ink_Cassette;
					break;
				case PrinterStatus.ReturnableErrorType.LowBatteryCP2ndG:
					this.StatusMessage = String.Format(LocalizeStrings.ms_Printer_Error_Low_Battery_Adapter, LocalizeStrings.gl_PrintProgress_Print);
					break;
			}
		}

		/// <summary>
		/// Used for a cancel and for stop errors: the progress frame with the Prepare animation and
		/// a fixed message.
		/// </summary>
		private void ShowCancelingProgressLayout(string statusMessage = null) {

			// 印刷中断時のメッセージが入らないため、アニメーションなしのメッセージにする
			if (string.IsNullOrEmpty(statusMessage) == false) {
				this.StatusMessage = statusMessage;
			}
			this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
			this.ProgressState = (int)PrintProgressStateType.Progress;
		}

		/// <summary>
		/// Same as the canceling layout, but in the Resume frame.
		/// </summary>
		private void ShowResumeLayout(string statusMessage = null) {
			// 印刷中断時のメッセージが入らないため、アニメーションなしのメッセージにする
			if (string.IsNullOrEmpty(statusMessage) == false) {
				this.StatusMessage = statusMessage;
			}
			this.UpdateProgress(PrinterStatus.PrintingProgressType.Prepare);
			this.ProgressState = (int)PrintProgressStateType.Resume;
		}

		/// <summary>
		/// An empty status keeps the old text, and an empty detail hides the detail line. The
		/// finish function is stored for OnBackWithSendLogs.
		/// </summary>
		private void ShowFinishLayout(string statusMessage = null, string detailMessage = null, FinishFunctionType finishFunction = FinishFunctionType.Print) {
			if (String.IsNullOrEmpty(statusMessage) == false) {
				this.StatusMessage = statusMessage;
			}
			if (String.IsNullOrEmpty(detailMessage) == false) {
				this.DetailMessage = detailMessage;
				this.IsDetailMessageVisible = true;
			} else {
				this.IsDetailMessageVisible = false;
			}
			this.ProgressState = (int)PrintProgressStateType.Finish;

			this._finishFunction = finishFunction;
		}

		/// <summary>
		/// Sends the print-complete analytics before calling OnBack, so every exit through here
		/// reports the page count and error latches.
		/// </summary>
		private void OnBackWithSendLogs() {
			// 印刷終了時に印刷枚数をログに送る
			switch (this._finishFunction) {
				case FinishFunctionType.Print:
					this.SendLogAnalystPrintComplete();
					break;
			}

			this.OnBack(null, true);
		}

		private void SendLogAnalystPrintComplete() {
			// The page count is _lastProgressPageNo from the latest PrintAsync result, and the two
			// error values are the 0/1 latches.
			var parameters = new Dictionary<string, object> {
								{ "num_print_paper_cnt", this._lastProgressPageNo },
								{ "num_recoverable_error", this._analystPrintRecoverErr },
								{ "num_unrecoverable_error", this._analystPrintUnRecoverErr }
							};

			AnalystLogger.LogEvent("fenledex_print_complete", parameters);
			AnalystLogger.SendLogAnalystPreviewInfo();
			AnalystLogger.SendLogAnalystPrintFrom();
		}

		/// <summary>
		/// Hides the sending counter. QX10 shows the bar and page counter, while CP2ndG hides both
		/// until statuses turn them on. Any other type returns false and leaves the bar's
		/// visibility unchanged.
		/// </summary>
		private bool InitProgressMessage() {
			var result = false;
			this.IsVisiblePageProgressMessage = false;
			this.IsVisibleSendingProgressMessage = false;
			switch (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType) {
				case PrinterTypeConstans.PrinterType.PrinterType_QX10:
					this.IsVisiblePrintingProgress = true;
					this.IsVisiblePageProgressMessage = true;
					result = true;
					break;
				case PrinterTypeConstans.PrinterType.PrinterType_CP2ndG:
					this.IsVisiblePrintingProgress = false;
					this.IsVisiblePageProgressMessage = false;
					result = true;
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// True only for a QX10 whose stored printer data exists and whose ExtFirmVersion equals
		/// the version field.
		/// </summary>
		private bool UseFirmupMessageAtUnknownInkCassetteError() {
			
			// QX以外だったら利用しない
			if (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType != PrinterTypeConstans.PrinterType.PrinterType_QX10) {
				return false;
			}

			// プリンタの情報を持っていなかったら利用しない
			var printerData = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
			if (printerData == null) {
				return false;
			}

			// 今のところファームバージョン1.0.0.0以外は利用しない
			var version = new Version(printerData.ExtFirmVersion);
			if (this.UseFirmupMessageAtUnknownInkCassetteErrorQX10Version.CompareTo(version) != 0) {
				return false;
			}

			return true;
		}
		#endregion

	}
}
