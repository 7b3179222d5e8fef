/*
 * Backs the app settings page, which has a switch cell for keeping print history, a
 * password-change cell shown only for two printer types, and a cell that restores dismissed tips.
 * Taps arrive through CellTapped and are routed by cell Id. The password change is the long path:
 * it asks for a new password, joins the current printer's Wi-Fi if needed, and sends the change
 * under a repeating cancel timer. It then restores the network state and stores the new password
 * on success. Only after the progress dialog closes does it map the combined connection and change
 * results to one alert.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEDEX.Models.CellItem;

using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Models.Preference;
using FENLEDEX.Library.Constants;
using FENLEDEX.Constants;
using FENLEDEX.Models.Printer;
using FENLEDEX.Views.CustomDialog;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Network;
using FENLEDEX.ViewModels.ModelBase;

namespace FENLEDEX.ViewModels.Pages.Information
{
    public class AppSettingsViewModel : ApplicationViewModelBase
    {
        enum CellId
        {
            IsSavePrintHistoryCell = 0,
            PasswordChangeCell = 1,
            RestoreDisabledTips = 2
        }

        /// <summary>
        /// Milliseconds: the cancel timer first fires 10 seconds after the change request starts.
        /// </summary>
        private const int PasswordChangeTimeoutInterval = 10000;
        /// <summary>
        /// Seconds: after a successful change the method waits 15 s, with the progress dialog still
        /// open, before logging and cleaning up.
        /// </summary>
        private const int PasswordChangeWaitTime = 15;

        private IEnumerable<CellItem> _cellItems;
        public IEnumerable<CellItem> CellItems 
        {  
            get{ return this._cellItems;}
            set { SetProperty(ref this._cellItems, value, "CellItems");}
        }

        private AsyncDelegateCommand<CellItem> _cellTapped;
        public AsyncDelegateCommand<CellItem> CellTapped
        {
            get 
            {
                if (this._cellTapped == null)
                {
                    this._cellTapped = new AsyncDelegateCommand<CellItem>(SelectSettingItem);
                }

                return this._cellTapped;
            }
        }

        public AppSettingsViewModel()
        {
            // Defaults to true when nothing has been saved yet. The switch starts from this value,
            // and IsSavePrintHistorySwitchCanged writes it back under the same key.
            var isSavePrintHistory = PreferenceUtil.Load("IsSavePrintHistory", true);

            var items = new List<CellItem>();

            items.Add
            (
                new CellItem()
                {
                    Id = (int)CellId.IsSavePrintHistoryCell,
                    Type = CellItem.CellType.SwitchCell,
                    Title = LocalizeStrings.gl_AppSetting_Save_PrintHistory,
                    IsOn = isSavePrintHistory,
                    ChangeValue = IsSavePrintHistorySwitchCanged
                }
            );

            // The printer type is read once here, so the password cell is not added or removed on
            // a later printer change until a new view model is built.
            if ((this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.SelphyCP1500)||
                (this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.SelphyCP1500ForOceania))
            {
                items.Add
                (
                    new CellItem()
                    {
                        Id = (int)CellId.PasswordChangeCell,
                        Type = CellItem.CellType.TextCell,
                        Title = LocalizeStrings.gl_Menu_Change_Password,
                    }
                );
            }

			items.Add
			(
				new CellItem()
				{
					Id = (int)CellId.RestoreDisabledTips,
					Type = CellItem.CellType.TextCell,
					Title = LocalizeStrings.gl_Menu_Show_Tips,
				}
			);

			this.CellItems = items;
        }

        public override bool? OnBackButtonPressed()
        {
            // While a popup such as the progress dialog is open, back is reported as handled with
            // true and the base handler is skipped.
            if(NavigationService.Instance.IsDisplayingPopup)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private async Task SelectSettingItem(CellItem item)
        {
            if (item.Id == (int)CellId.IsSavePrintHistoryCell)
            {
                // A tap anywhere on the switch row flips its state; this method itself writes no
                // preference.
                item.IsOn = !item.IsOn;
            }
            else if (item.Id == (int)CellId.PasswordChangeCell)
            {
                await PasswordChangeCommand();
            }
			else if (item.Id == (int)CellId.RestoreDisabledTips)
			{
				await RestoreDisabledTipsCommand();
			}
		}

        private void IsSavePrintHistorySwitchCanged(CellItem item)
        {
            PreferenceUtil.Save("IsSavePrintHistory", item.IsOn);
        }

        private async Task PasswordChangeCommand()
        {
            if(Device.RuntimePlatform == Device.Android)
            {
                // On Android the method stops before any dialog when UIUtils.AccessWifi reports
                // false.
                if(await UIUtils.AccessWifi() == false)
                {
                    return;
                }
            }

            var type = this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType;
            var dialog = await NavigationService.Instance.DisplayDialogAsync<NewPasswordDialog>(type, true) as NewPasswordResult;
            // A false Result means the user backed out, and nothing is sent to the printer.
            if(dialog.Result == false)
            {
                return;
            }
            var newPassword = dialog.Password;

            var network = new Network();

            // When Wi-Fi is off on Android, the user only gets an alert, worded by whether the
            // system can turn Wi-Fi on itself. The flow then continues, and the connect attempt
            // reports any failure.
            if ((Device.RuntimePlatform == Device.Android)&&(network.IsEnableWifi() == false))
            {
				if(network.IsAutoEnableWifi())
				{
					await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_WiFi, LocalizeStrings.gl_OK);
				}
				else
				{
					await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Connect_Printer_Request_WiFi, LocalizeStrings.gl_OK);
				}
			}

			// The background task and keep-screen are started before the try, so the finally block
			// ends them on every exit, exceptions included.
			var taskId = AppInfo.BeginBackgroundTask();
			AppInfo.SetKeepScreen(true);

			ConnectToWifiResultType connectResult;
			PrinterData currentPrinter = null;
            // Starts as Success so that the final switch has a value when the change step is never
            // reached.
            var changeResult = PrinterConstants.ChangeSettingResultType.Success;

			try
			{
			// Shown inside the try so that the finally block always dismisses it.
			await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Connect_Printer);

			currentPrinter = PrinterService.Instance.GetCurrentPrinter(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
			// Joins the printer's network only when NeedsConnect says so; otherwise the connection
			// counts as already successful.
			if (network.NeedsConnect(currentPrinter.Ssid))
			{
				connectResult = await network.ConnectToWifiAsync( 
					currentPrinter.Ssid, 
					currentPrinter.Password, 
					currentPrinter.SecurityType, 
					currentPrinter.MacAddress
				);
			}
			else 
			{
				connectResult = ConnectToWifiResultType.Success;
			}

			if(connectResult == ConnectToWifiResultType.Success)
            {
				// Wi-Fi gets network priority for the printer traffic. Afterwards the priority
				// goes back to default and the printer SSID is disconnected, whatever the change
				// result was. A failed connect skips all three steps.
				await network.SetNetworkPriorityToWifi();

				var ipAddress = network.GetHostIpAddress();
				// If local network permission is refused, no change is attempted. connectResult is
				// rewritten to LocalNetworkDenied, so the final switch shows the open-settings
				// alert instead of the failure message.
				if (network.RequestLocalNetworkPermission(ipAddress))
				{
					await NavigationService.Instance.DissmissProgressDialog();
					await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Password_Changing);

					// System.Timers.Timer repeats by default, so CancelChangePassword runs every
					// 10 s on a pool thread until the change returns. The finally block stops and
					// disposes the timer even when ChangePasswordAsync throws.
					var timer = new Timer(PasswordChangeTimeoutInterval);
					timer.Elapsed += (object sender, ElapsedEventArgs e) =>
					{
						PrinterService.Instance.CancelChangePassword();
					};
					timer.Start();
					try
					{
					changeResult = await PrinterService.Instance.ChangePasswordAsync(newPassword);
					}
					finally
					{
					timer.Stop();
					timer.Dispose();
					}
				}
				else
				{
					changeResult = PrinterConstants.ChangeSettingResultType.GeneralError;
					connectResult = ConnectToWifiResultType.LocalNetworkDenied;
				}

				await network.SetNetworkPriorityToDefault();
				network.DisconnectFromWifi(currentPrinter.Ssid);

				if (changeResult == PrinterConstants.ChangeSettingResultType.Success)
                {
                    // Only a confirmed change updates the stored printer record, so the saved
                    // password keeps matching the one the printer accepted.
                    currentPrinter.Password = newPassword;
                    PrinterService.Instance.RegisterPrinter(currentPrinter);
                    await Task.Delay(TimeSpan.FromSeconds(PasswordChangeWaitTime));

                    AnalystLogger.SendLogAnalystChangePassword(this.ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType);
                }
            }
			}
			finally
			{
            // Runs after the 15 s wait, so the dialog and the keep-screen flag also cover that
            // delay.
            await NavigationService.Instance.DissmissProgressDialog();
			AppInfo.SetKeepScreen(false);
            AppInfo.EndBackgroundTask(taskId);
			}

            // Alerts appear only after cleanup. The connection outcome decides first, and the
            // change outcome matters only when the connection succeeded.
            switch (connectResult)
            {
                case ConnectToWifiResultType.Success:
                    {
                        switch (changeResult)
                        {
                            case PrinterConstants.ChangeSettingResultType.Success:
                                // On success, the wording depends on whether the device must reset
                                // Wi-Fi after the password change.
                                if (network.IsNeedResetWifiAfterChangedPassword())
                                {
                                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Change_Passowrd_Success_Android10, LocalizeStrings.gl_OK);
                                }
                                else
                                {
                                    await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Change_Passowrd_Success, LocalizeStrings.gl_OK);
                                }
                                break;
                            case PrinterConstants.ChangeSettingResultType.Busy:
                                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Printer_Busy, LocalizeStrings.gl_OK);
                                break;

                            // Cancel, battery, general and disconnection errors, plus any unlisted
                            // value, all share the failed message.
                            case PrinterConstants.ChangeSettingResultType.Cancel:
                            case PrinterConstants.ChangeSettingResultType.BatteryError:
                            case PrinterConstants.ChangeSettingResultType.GeneralError:
                            case PrinterConstants.ChangeSettingResultType.Disconnected:
                            default:
                                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Change_Passowrd_Failed, LocalizeStrings.gl_OK);
                                break;
                        }
                    }
                    break;

				case ConnectToWifiResultType.LocalNetworkDenied:
					await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LocalNetworkAccessMessage);
					break;

				// A cancelled connection shows no alert.
				case ConnectToWifiResultType.Canceled:
					break;

                // Any other connection failure shows the not-found message for the current
                // printer's type.
                default:
                    await NavigationService.Instance.DisplayAlertAsync(PrinterService.GetPrinterNotFoundMessage(currentPrinter.PrinterType), LocalizeStrings.gl_OK);
                    break;
            }
        }

        private async Task RestoreDisabledTipsCommand()
		{
			// Tips are restored only when the user confirms with OK.
			if(await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Show_Tips, LocalizeStrings.gl_OK, LocalizeStrings.gl_Cancel))
			{
				TipsList.RestoreDisabledTips();
			}
		}
	}
}
