/*
 * Backs the information menu: the constructor builds the list of cells, and ToNext sends the
 * tapped cell to a handler chosen by the cell's Id. Some cells appear only for QX10 and CP1500
 * printers, and one only when cloud-link terms are agreed. Most handlers push a page or show an
 * alert, but three run longer flows: cloud logout, a firmware check and a battery readout. Cloud
 * logout shares _cloudLinkLogoutURLs and _isCloudLinkBrowserClosedAfterAppearing with OnAppearing,
 * so each time the page reappears after the browser closes, the next logout URL is opened until
 * none remain. The firmware and battery flows close their progress dialogs in finally blocks.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using CarouselView.FormsPlugin.Abstractions;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Models.Photo;
using FENLEDEX.Library.CloudLinkService;
using FENLEDEX.Models.CellItem;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Printer;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Constants;
using FENLEDEX.Library;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.Constants;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Pages.Information;
using FENLEDEX.Views.CustomDialog;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Common;
using System.Timers;

namespace FENLEDEX.ViewModels.Pages.Information
{
	/// <summary>
	/// Menu screen view model; CellItems is the list the page binds to, and ToNext is the command
	/// each cell invokes with itself as the parameter.
	/// </summary>
	public class InformationMenuViewModel : ApplicationViewModelBase
	{
		#region Declarations
		// Popup用のセル { get; set; } するリスト
		IEnumerable<CellItem> _cellItems;

		// Popupセルで選択されたときのコマンド
		AsyncDelegateCommand<CellItem> _toNext;

		// セルのId
		enum CellId
		{
			/// <summary>
			/// Each member's int value is stored in CellItem.Id by the constructor and matched
			/// again in ToNextCommand, so the display order comes from the list, not from the enum
			/// order.
			/// </summary>
			AboutAppCell,
			AppIntroductionCell,
			SelnevelIdIntroductionCell,
			AppFaqCell,
			AppSettingCell,
			PrintHistoryCell,
			BatteryLevel,
			PrinterManual,
			PrinterFirmup,
			CloudLinkLogoutCell,
		}
		
		// リトライを要求するまでのタイマー
		const int BatteryLevelTimeoutInterval = 10 * 1000;
		/// <summary>
		/// Both values are milliseconds (10 * 1000 = 10 seconds); the first is the timer interval
		/// that cancels a printer update, the second bounds each wait for the network to drop and
		/// to come back.
		/// </summary>
		const int NetworkChangeWaitTimeout = 10 * 1000;
		#endregion

		#region Properties
		// Popup用のセル { get; set; } するリスト
		public IEnumerable<CellItem> CellItems
		{
			get { return _cellItems; }
			// The list is replaced as a whole rather than edited in place.
			set { SetProperty(ref _cellItems, value); }
		}

		// Popupセルで選択されたときのコマンド
		public AsyncDelegateCommand<CellItem> ToNext
		{
			get
			{
				// Created lazily on first read, and the same instance is returned on every later
				// read.
				return _toNext ?? (_toNext = new AsyncDelegateCommand<CellItem>(ToNextCommand));
			}
		}
		#endregion

		#region Constructor
		public InformationMenuViewModel()
		{
			TitleImageName = "img_common_title_applogo";

			// セルを設定
			List<CellItem> cells = new List<CellItem>
				{
					new CellItem(){ Id = (int)CellId.AboutAppCell, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_AboutApp },
					new CellItem(){ Id = (int)CellId.AppIntroductionCell, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_Show_Introduction },
					new CellItem(){ Id = (int)CellId.SelnevelIdIntroductionCell, Type = CellItem.CellType.TextDisclosureExternalLinkCell, Title = LocalizeStrings.gl_Menu_Selnevel_ID },
					new CellItem(){ Id = (int)CellId.AppSettingCell, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_AppSetting },
					new CellItem(){ Id = (int)CellId.PrintHistoryCell, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_PrintHistory }
				};

			// Battery, manual and firmware cells are added only for QX10 and CP1500, the same two
			// types for which FirmupdateAsync builds a confirmation. The printer type is read
			// once, when the view model is constructed.
			if ((ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.QX10) ||
				(ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.CP1500))
			{
				// バッテリー残量
				cells.Add(new CellItem() { Id = (int)CellId.BatteryLevel, Type = CellItem.CellType.TextCell, Title = LocalizeStrings.gl_Menu_Battery_Infomation });

				// プリンタマニュアル
				cells.Add(new CellItem() { Id = (int)CellId.PrinterManual, Type = CellItem.CellType.TextDisclosureNextCell, Title = LocalizeStrings.gl_Menu_Show_Printer_Manual });

				// ファームアップ
				cells.Add(new CellItem() { Id = (int)CellId.PrinterFirmup, Type = CellItem.CellType.TextCell, Title = LocalizeStrings.gl_Menu_Firmup });
			}

			// Goolge連携の場合のみ
			if (CloudLinkTerm.IsTermsAgreed)
			{
				// Google連携でのログアウト
				cells.Add(new CellItem() { Id = (int)CellId.CloudLinkLogoutCell, Type = CellItem.CellType.TextCell, Title = LocalizeStrings.gl_Menu_WebService_Logout });
			}

			// Resulting order: the five base cells, then the three printer cells if any, then the
			// logout cell last.
			CellItems = cells;
		}
		#endregion

		#region Override methods
		/// <summary>
		/// 表示する直前イベントの処理
		/// </summary>
		#pragma warning disable 1998
		#pragma warning disable 4014

		bool _isCloudLinkBrowserClosedAfterAppearing;
		/// <summary>
		/// Holds the logout URLs not yet opened; ToCloudLinkLogout fills it, and each visit
		/// consumes the first entry.
		/// </summary>
		List<string> _cloudLinkLogoutURLs;

		/// <summary>
		/// async void because it overrides a void method, so callers cannot await the browser step
		/// started here.
		/// </summary>
		public override async void OnAppearing()
		{
			base.OnAppearing();

			// True only when this view model opened a logout URL in the browser, so this
			// appearance is the return from that browser.
			if (_isCloudLinkBrowserClosedAfterAppearing == true)
            {
				// Ends the voice-interaction suppression begun just before the browser was opened;
				// each Begin here is paired with the End on the next return.
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
				// Cleared before the list is checked, so an appearance after the last URL leaves
				// the flag off and later appearances do nothing.
				_isCloudLinkBrowserClosedAfterAppearing = false;

                if (_cloudLinkLogoutURLs.Any() == true)
                {
					// The dialog covers the one-second delay below and is dismissed on the main
					// thread before the browser opens.
					await NavigationService.Instance.ShowProgressDialog(null, null, false);

                    string url = _cloudLinkLogoutURLs.First();
					if (!string.IsNullOrEmpty(url))
                    {
						// ブラウザ制御中はOpen Voice Interaction禁止
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
						// Re-arming the flag and removing the URL drive the chain. Example: with
						// three URLs, ToCloudLinkLogout opens the first, the first return opens
						// the second, the second return opens the third, and the third return
						// finds the list empty.
						_isCloudLinkBrowserClosedAfterAppearing = true;
						_cloudLinkLogoutURLs.Remove(url);

						// The delay runs off the UI thread; BeginInvokeOnMainThread moves the
						// dialog and browser calls back onto the main thread, where UI work must
						// run.
						await Task.Run(async () =>
                        {
							await Task.Delay(1000);
							Device.BeginInvokeOnMainThread(async () =>
                            {
								await NavigationService.Instance.DissmissProgressDialog(false);
								try
                                {
									await DependencyService.Get<ICloudLinkBrowser>().OpenAsync(new Uri(url));
                                }
								catch (Exception exception)
                                {
									// A browser failure is only logged; no alert is shown on this
									// path.
									DebugLog.Error(this, exception);
                                }
							});
						});
                    }
                }
            }
		}

		/// <summary>
		/// 戻るボタンが押されたときに発生する
		/// </summary>
		/// <returns>null:OSに処理を任せる, true:ブロック</returns>
		public override bool? OnBackButtonPressed()
		{
			// ポップアップ中ならば何もしない
			if (NavigationService.Instance.IsDisplayingPopup)
			{
				// Returning true swallows the back press while a popup is up, so the popup is not
				// left over a page that has gone.
				return true;
			}
			// Otherwise the base class decides, where null hands the press to the OS.
			return base.OnBackButtonPressed();
		}
		#endregion

		#region Command methods
		/// <summary>
		/// ポップアップメニューが選択された
		/// </summary>
		/// <param name="item">IListItemオブジェクト</param>
		private async Task ToNextCommand(CellItem item)
		{
            // ポップアップ関連
            // メニュー表示でなければ何もしない
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(InfomationMenuPage))
			{
				// A selection that arrives after another page has become current does nothing.
				return;
			}

			// An Id with no case below falls through and does nothing.
			switch (item.Id)
			{
				case (int)CellId.AboutAppCell:
					await ToAppInfo();
					break;
				case (int)CellId.AppIntroductionCell:
					await ToAppIntroduction();
					break;
				case (int)CellId.SelnevelIdIntroductionCell:
					await ToSelnevelIdIntroduction();
					break;
				case (int)CellId.AppSettingCell:
					await ToAppSetting();
					break;
				case (int)CellId.PrintHistoryCell:
					await ToPrintHistory();
					break;
				case (int)CellId.BatteryLevel:
					await ToBatteryLevel();
					break;
				case (int)CellId.PrinterManual:
					await ToPrinterManual();
					break;
				case (int)CellId.PrinterFirmup:
					await ToPrinterFirmup();
					break;
				case (int)CellId.CloudLinkLogoutCell:
					await ToCloudLinkLogout();
					break;
			}
		}
		#endregion

		/// <summary>
		/// アプリケーション情報へ
		/// </summary>
		private async Task ToAppInfo()
		{
			await NavigationService.Instance.PushAsync<AppInfoViewModel>(null, true);
		}

		/// <summary>
		/// Cloudログイン中ならログアウトする
		/// </summary>
		private async Task ToCloudLinkLogout()
        {
            // try/finally covers the whole flow, so open-file suppression ends on cancel, on
            // success and after any exception.
            try
            {
				// ブラウザ制御中はOpen File禁止
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenFile();

				CloudPhotoProvider provider = new CloudPhotoProvider();
				string message = LocalizeStrings.ms_Confirm_WebService_Logout;

				// ユーザー情報取得
				await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Processing);
				// Fetched off the UI thread while the progress dialog is shown; a non-empty result
				// is put into the Google-specific confirmation, and otherwise the generic message
				// stays.
				string userInfo = await Task.Run(() => { return provider?.GetUserInfo("000x"); });
				if (!string.IsNullOrEmpty(userInfo))
				{
					message = string.Format(LocalizeStrings.ms_Confirm_WebService_Logout_Google, userInfo);
				}

				await NavigationService.Instance.DissmissProgressDialog(false);

				// 連携しているGoogleサービスからログアウトします。よろしいですか？
				if (!await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel))
				{
					// Cancelling leaves the accounts logged in; the finally block still ends the
					// open-file suppression.
					return;
				}

				await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Processing);

				// ログアウト実行
				List<string> logoutURLs = await Task.Run(() => { return provider?.CloudServiceAllLogout(); });

				await NavigationService.Instance.DissmissProgressDialog(false);

				// Only a non-empty list opens the browser; an empty list ends the flow after the
				// dialog closes, with no further message.
				if (logoutURLs.Any())
                {
					// Stored so OnAppearing can open the rest one by one as the page reappears.
					_cloudLinkLogoutURLs = logoutURLs;

					// An empty first URL stops the chain here, because the flag is not set and
					// OnAppearing will not continue.
					string url = _cloudLinkLogoutURLs.First();
					if (!string.IsNullOrEmpty(url))
					{
						// ブラウザ制御中はOpen Voice Interaction禁止
						App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
						_isCloudLinkBrowserClosedAfterAppearing = true;
						// Removed before opening, so the list holds only URLs still to visit when
						// the page reappears.
						_cloudLinkLogoutURLs.Remove(url);

						// ブラウザを開く(ログアウト画面が開かれます)
						await DependencyService.Get<ICloudLinkBrowser>().OpenAsync(new Uri(url));
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, whether from the user-info call, the logout or the browser, is
				// logged; then the dialog is closed and the connection-failed alert is shown.
				DebugLog.Error(this, e);

				await NavigationService.Instance.DissmissProgressDialog(false);
				await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_WebService_Connect_Failed, LocalizeStrings.gl_OK);
			}
            finally
            {
				App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenFile();
			}
		}

		/// <summary>
		/// プリント履歴へ
		/// </summary>
		private async Task ToPrintHistory()
		{
			await NavigationService.Instance.PushAsync<PrintHistoryViewModel>(null, true);
		}

		/// <summary>
		/// アプリ設定へ
		/// </summary>
		private async Task ToAppSetting()
		{
			await NavigationService.Instance.PushAsync<AppSettingsViewModel>(null, true);
        }

		/// <summary>
		/// アプリ紹介へ
		/// </summary>
		private async Task ToAppIntroduction()
		{
			// 遷移パラメータに、表示するページの区分を渡す
			Dictionary<string, string> parameterDic = new Dictionary<string, string>() { { NavigationConstants.RequestParameters.Mode, NavigationConstants.Mode.AppIntroduction } };

			// The Mode parameter tells WalkThroughViewModel to show the app introduction content.
			await NavigationService.Instance.PushAsync<WalkThroughViewModel>(parameterDic, true);
		}

		/// <summary>
		/// IDダイアログ
		/// </summary>
		private async Task ToSelnevelIdIntroduction()
		{
			// IDダイアログ
			if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Guide_Selnevel_ID, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel))
			{
				// ID登録(本登録)ページを開く
				var SelnevelIdURL = AddressSettings.Get("FENLEDEX_ACCOUNT_REGISTER_URL", @"https://account.example/#/login?view=register");
				// The analytics log is sent before the browser launches, so the tap is recorded
				// even if no browser can open the page.
				try
				{
					// analyst
					AnalystLogger.SendLogAnalystSelnevelIdLink();

					await Browser.OpenAsync(SelnevelIdURL, BrowserLaunchMode.External);
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);

					// Shown when the external browser launch throws.
					await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_No_Available_Web_Browser, LocalizeStrings.gl_OK);
				}
			}
		}

		/// <summary>
		/// プリンタマニュアルへ
		/// </summary>
		private async Task ToPrinterManual()
		{
			await NavigationService.Instance.PushAsync<PrinterManualViewModel>(null, true);
		}

		/// <summary>
		/// プリンタファームアップページに戻る
		/// </summary>
		private async Task ToPrinterFirmup()
        {
			// Starts as NG_None; any status other than the two OK values below ends in the
			// check-failed alert.
			var firmupStatus = PrinterFirmupServiceConstants.FirmupStatus.NG_None;

			// ファームアップのアップデートの有無のチェック中
			var printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;

			try
			{
				// The check itself runs synchronously. The finally block closes the dialog even if
				// NeedsFirmup throws, and in that case the exception leaves this method without
				// any alert.
				await NavigationService.Instance.ShowProgressDialog(Views.CustomDialog.ProgressDialog.ProgressDialogType.Message, LocalizeStrings.ms_Firmup_Checking_Need_Update, null, true);

				// アップデートの有無をチェック
				firmupStatus = PrinterService.Instance.NeedsFirmup(printerType);
			}
			finally
            {
				await NavigationService.Instance.DissmissProgressDialog(false);
			}

			// アップデートあり
			if (firmupStatus == PrinterFirmupServiceConstants.FirmupStatus.OK_NeedsFirmup)
			{
				// ファームウェア更新可能ならばアップデート
				await FirmupdateAsync();
			}
			// アップデートなし
			else if(firmupStatus == PrinterFirmupServiceConstants.FirmupStatus.OK_NotRequired)
			{
				// アップデートの必要はありません
				await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Not_Required, LocalizeStrings.gl_OK);

				// 不要になったデータを削除する
				Models.Printer.PrinterSpec.PrinterFirmup.FirmwareDetail firmupDetail = PrinterService.Instance.GetFirmDetail(printerType);
				// The stored firmware for this printer type is deleted only after the "not
				// required" alert has been closed.
				PrinterService.Instance.DeleteFirmwareFile(firmupDetail);
			}
			// クラウド側が高負荷などの処理中にInterruptExceptionが発生はリトライでは解決できないためすべてエラーとする
			else
			{
				// 最新かどうかチェックに失敗
				await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Latest_Check_Error, LocalizeStrings.gl_OK);
			}
		}

		/// <summary>
		/// ファームアップ確認からファームウェアを更新する
		/// </summary>
		private async Task FirmupdateAsync()
		{
			// Stays false unless a confirmation is shown and OK is chosen, so every other path
			// ends in the canceled alert.
			bool result = false;
			string message = string.Empty;

			// Only CP1500 and QX10 get a message; for other types the message stays empty, no
			// confirmation appears, and the canceled alert is shown.
			switch (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType)
			{
				case PrinterTypeConstans.PrinterType.CP1500:
					message = LocalizeStrings.ms_Firmup_Latest_Version_CP1500 + Environment.NewLine + LocalizeStrings.ms_Firmup_Confirm;
					break;

				case PrinterTypeConstans.PrinterType.QX10:
					message = LocalizeStrings.ms_Firmup_Latest_Version_QX10 + Environment.NewLine + LocalizeStrings.ms_Firmup_Confirm;
					break;

				case PrinterTypeConstans.PrinterType.SELPHY_CP1300:
				case PrinterTypeConstans.PrinterType.None:
				default:
					break;
			}

			// ファームウェアの更新確認ダイアログを表示
			if (!string.IsNullOrEmpty(message))
            {
				result = await NavigationService.Instance.DisplayAlertAsync(message, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel);
			}

			// OKが選択された
			if (result)
            {
				Dictionary<string, string> parameterDic = new Dictionary<string, string>() { { NavigationConstants.RequestParameters.FirmupMode, NavigationConstants.FirmupMode.ManualUpdate } };
				// Pushed modally in ManualUpdate mode, so the firmware page knows the user started
				// this update from the menu.
				await NavigationService.Instance.PushModalAsync<PrinterFirmupViewModel>(parameterDic, true);
			}
			// NGが選択された
			else
            {
				await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Firmup_Canceled, LocalizeStrings.gl_OK);
			}
		}

		/// <summary>
		/// プリンタバッテリー残量へ
		/// </summary>
		private async Task ToBatteryLevel()
        {
			// Android の場合 Location Always の確認メッセージ
			if(Device.RuntimePlatform == DevicePlatform.Android.ToString())
            {
				// 権限が切れていたなら中断
				if (!await UIUtils.AccessWifi())
				{
					// On Android the flow stops quietly if Wi-Fi access is refused.
					return;
				}
			}

			// ネットワーク
			Models.Network.Network network = new Models.Network.Network();

			//　AndroidのみプリンタWiFi切断の確認を行う
			if ((Device.RuntimePlatform == Device.Android) && (network.IsEnableWifi() == false))
			{
				// Both branches only show a message and then carry on; the choice depends on
				// whether Wi-Fi can be switched on automatically.
				if (network.IsAutoEnableWifi())
				{
					// 台数制限なしの場合メッセージを内容をＩＰネットワークへの接続を確認メッセージへ切替
					await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_WiFi, LocalizeStrings.gl_OK);
				}
				else
				{
					// 台数制限なしの場合メッセージを内容をＩＰネットワークへの接続を確認メッセージへ切替
					await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi, LocalizeStrings.gl_OK);
				}
			}

			// WifiのON/OFFが完了したのでバックグラウンドタスクの開始
			long taskId = Models.AppInfo.AppInfo.BeginBackgroundTask();

            // 画面スリープを滅止
            Models.AppInfo.AppInfo.SetKeepScreen(true);

            // The defaults hold if the background task never gets as far as assigning them.
            bool isUpdated = false;
            ConnectToWifiResultType result = ConnectToWifiResultType.Faild;
			PrinterData printer = null;

			// The finally block closes the dialog, allows sleep again and ends the background
			// task, even if a printer or network call throws.
			try
			{
            // プリンタに接続中メッセージ表示
            await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Connect_Printer);

			// 選択中プリンタの設定情報
			printer = PrinterService.Instance.GetCurrentPrinter(ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);

			// ネットワーク通信で失敗したときにダイアログが戻ってこないように別スレッドで処理する
			await Task.Run(async () =>
			{
					// 各プリンタ設定のSSIDの判定
					if (network.NeedsConnect(printer.Ssid))
					{
						// プリンタが作るアクセスポイントのネットワークSSIDに接続する
						result = await network.ConnectToWifiAsync(printer.Ssid, printer.Password, printer.SecurityType, printer.MacAddress);
					}
					else
                    {
						// ネットワークに接続しなくてもプリンタアクセスを許可する
                        result = ConnectToWifiResultType.Success;
					}

					// プリンタアクセスを可能にする
					if (result == ConnectToWifiResultType.Success)
					{
						// 接続したネットワークの制御をSPLのみ通信できるようにする
						await network.SetNetworkPriorityToWifi();

						// Whether or not permission is granted, network priority is reset
						// afterwards, the printer SSID is disconnected, and two waits of up to 10
						// seconds each follow, one for the network to drop and one for it to
						// return, so up to 20 seconds on this background thread.
						var hostIP = network.GetHostIpAddress();

						// iOS14以降であるかつSSIDが空の場合に権限の要求と結局権限が無かった場合
						if (network.RequestLocalNetworkPermission(hostIP))
						{
							// ネットワーク接続の確認プログレスタイマー
							Timer progressDialogTimer = new Timer() { Interval = BatteryLevelTimeoutInterval };
							// System.Timers.Timer raises Elapsed on a pool thread and, by default,
							// again every 10 seconds until stopped, so CancelUpdate stops
							// UpdateAsync from waiting forever on a silent printer.
							progressDialogTimer.Elapsed += (sender, e) =>
							{
								PrinterService.Instance.CancelUpdate();
							};

							// タイマー開始
							progressDialogTimer.Start();

							try
							{
							// プリンタから情報を取得する
							isUpdated = await PrinterService.Instance.UpdateAsync();
							}
							finally
							{
							// タイマー停止
							progressDialogTimer.Stop();
							// Stopped and disposed in finally, so no late Elapsed cancels a later
							// update.
							progressDialogTimer.Dispose();
							}
					}
						else
						{
							// Makes the checks after the finally block show the OS-settings prompt
							// instead of "printer not found".
							result = ConnectToWifiResultType.LocalNetworkDenied;
						}

						// SPL以外の通信が発生しても問題がないように静的属性をするする
						await network.SetNetworkPriorityToDefault();

						// プリンタWifiを解除（アプリ情報の１）WiFi切替対象のプリンタSSIDを判定
						network.DisconnectFromWifi(printer.Ssid);

						// 切断されたかどうかを調べる
						NetworkAvailable.WaitForNetwrokUnavailable(NetworkChangeWaitTimeout);

						// ネットワークの接続完了を待つ、10秒でタイムアウトしたので接続できない
						NetworkAvailable.WaitForNetwrokAvailable(NetworkChangeWaitTimeout);
					}

				});
			}
			finally
			{
			// プログレスダイアログを閉じる
			await NavigationService.Instance.DissmissProgressDialog(false);

            // 必要なくなったのでスリープを許可
            Models.AppInfo.AppInfo.SetKeepScreen(false);

			// バックグラウンドタスクの破棄
			Models.AppInfo.AppInfo.EndBackgroundTask(taskId);
			}

			// ユーザがキャンセルした場合
			if (result == ConnectToWifiResultType.Canceled)
			{
			}
			// LocalNetworkDenied
			else if(result == ConnectToWifiResultType.LocalNetworkDenied)
			{
				// The checks run in this order: Canceled (nothing shown), denied, Faild, then a
				// failed update. So a Success only reaches the battery dialog when isUpdated is
				// also true.
				await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
			}
			// WiFi接続に失敗した場合
			else if (result == ConnectToWifiResultType.Faild)
			{
				// プリンタの検索に失敗
				await NavigationService.Instance.DisplayAlertAsync(PrinterService.GetPrinterNotFoundMessage(printer.PrinterType), LocalizeStrings.gl_OK);
			}
			// ファームウェア取得に失敗した場合
			else if(isUpdated == false)
            {
				// プリンタの検索に失敗
				await NavigationService.Instance.DisplayAlertAsync(PrinterService.GetPrinterNotFoundMessage(printer.PrinterType), LocalizeStrings.gl_OK);
			}
			// WiFi接続に成功した場合
			else if (result == ConnectToWifiResultType.Success)
			{
				// パワー情報の取得
				string level = "LevelUnknown";
				// The power source wins over the battery level: USB power gives LevelCharging and
				// the AC adapter gives LevelAdapter, and only battery power reads
				// CurrentBatteryLevel. Example: a CP1500 on battery at Level2 gives
				// "CP2ndG_Level2".
				if (printer.PowerInfo == PrinterConstants.PowerInfoType.VBUSPPowered)
				{
					// 充電中
					level = "LevelCharging";
				}
				else if (printer.PowerInfo == PrinterConstants.PowerInfoType.AcAdapter)
				{
					// ACアダプタで給電中
					level = "LevelAdapter";
				}
				else {
					// バッテリー残量
					if (printer.PrinterType == PrinterTypeConstans.PrinterType.QX10)
					{
						// QX10 has keys for Level0 to Level3 only; Level4 or any other value gives
						// LevelUnknown.
						switch (printer.CurrentBatteryLevel)
						{
							case PrinterConstants.BatteryLevelType.Level0:
								level = "QX10_Level0";
								break;

							case PrinterConstants.BatteryLevelType.Level1:
								level = "QX10_Level1";
								break;

							case PrinterConstants.BatteryLevelType.Level2:
								level = "QX10_Level2";
								break;

							case PrinterConstants.BatteryLevelType.Level3:
								level = "QX10_Level3";
								break;

							default:
								level = "LevelUnknown";
								break;
						}
					}
					else if (printer.PrinterType == PrinterTypeConstans.PrinterType.CP1500)
					{
						// CP1500 keys use the CP2ndG prefix and include Level4.
						switch (printer.CurrentBatteryLevel)
						{
							case PrinterConstants.BatteryLevelType.Level0:
								level = "CP2ndG_Level0";
								break;

							case PrinterConstants.BatteryLevelType.Level1:
								level = "CP2ndG_Level1";
								break;

							case PrinterConstants.BatteryLevelType.Level2:
								level = "CP2ndG_Level2";
								break;

							case PrinterConstants.BatteryLevelType.Level3:
								level = "CP2ndG_Level3";
								break;
							
                            case PrinterConstants.BatteryLevelType.Level4:
								level = "CP2ndG_Level4";
								break;

							default:
								level = "LevelUnknown";
								break;
						}
					}
				}

				Dictionary<string, string> parameterDic = new Dictionary<string, string>() { { NavigationConstants.RequestParameters.Level, level } };
				// The chosen key is passed as the Level parameter to the battery dialog, which
				// receives only this string.
				await NavigationService.Instance.DisplayDialogAsync<ButteryLevelDialog>(parameterDic, true);
			}
		}

	}
}
