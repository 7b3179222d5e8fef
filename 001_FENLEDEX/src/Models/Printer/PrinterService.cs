/*
 * A process-wide singleton that gives the UI one entry point for printer search, printer updates,
 * printing, password changes and firmware handling. The current printer type is read from
 * App.ApplicationCurrentDataModel.PrinterDataModel, and switching it also starts a firmware-info
 * refresh. One Print object is created with the singleton and reused for every print call and for
 * sleep and resume. Search, Update and ChangePassword objects are created for each operation and
 * kept in fields while it runs, so the matching Cancel method can reach them. Firmware calls are
 * passed straight to the PrinterFirmupService singleton.
 */
using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.Printer.PrinterSpec;
using System;
using System.Collections.Generic;
using FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup;
using FENLEDEX.Models.Preference;
using System.Threading.Tasks;
using System.Threading;
using FENLEDEX.Library.Layout;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;
using FENLEDEX.Library.Permission;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンタサービス
    /// </summary>
    public class PrinterService
    {
        /// <summary>
        /// シングルトン用ロックオブジェクト
        /// </summary>
        private static object _instanceCreateLocker = new object();
        /// <summary>
        /// シングルトンオブジェクト
        /// </summary>
        private static PrinterService _instance;

        /// <summary>
        /// 検索
        /// </summary>
        private PrinterSpec.Search _search;
        /// <summary>
        /// 通信情報更新用
        /// </summary>
        private PrinterSpec.Update _update;
        /// <summary>
        /// パスワード変更
        /// </summary>
        private PrinterSpec.ChangePassword _changePassword;
        /// <summary>
        /// 印刷
        /// </summary>
        private PrinterSpec.Print _print;

        /// <summary>
        /// 利用可能なプリンタ種別
        /// </summary>
        public IList<PrinterTypeConstans.PrinterType> AvailablePrinterTypes {
            // Each read builds a new list, so a caller that changes the returned list does not
            // affect later reads; the order is CP2ndG, QX10, Debug.
            get {
                return new List<PrinterTypeConstans.PrinterType> {
                    PrinterTypeConstans.PrinterType.CP2ndG,
                    PrinterTypeConstans.PrinterType.QX10,
                    PrinterTypeConstans.PrinterType.Debug
                };

            }
        }

        /// <summary>
        /// ファームアップのチェックが必要かどうか
        /// </summary>
        public bool NeedsFirmUpdateCheck
        {
            // SwitchCurrentPrinterType sets this to true when the type really changes; nothing in
            // this class resets it to false.
            get;
            set;
        }

        /// <summary>
        /// シングルトン
        /// </summary>
        public static PrinterService Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // callers all receive the same instance; the lock is taken on every read, not only
                // the first.
                lock(_instanceCreateLocker) {
                    if(_instance == null) {                            
                        _instance = new PrinterService();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// シングルトン用（外部からのインスタンス化禁止）
        /// </summary>
        private PrinterService()
        {
            // Only the print worker lives as long as the service, so every PrintAsync,
            // ReturnableErrorResumePrintAsync, CancelPrint, OnSleep and OnResume call goes to this
            // one object.
            _print = new PrinterSpec.Print();
        }
        
        /// <summary>
        /// プリンタ登録
        /// </summary>
        /// <param name="printer">プリンタデータ</param>
        public void RegisterPrinter(PrinterData printer)
        {
            // The printer is stored in PrinterManager under its own type; Debug and any other type
            // are only logged, and nothing is stored for them.
            switch (printer.PrinterType){
                case PrinterTypeConstans.PrinterType.QX10:
                    PrinterManager.Instance.CurrentQX10Printer = printer;
                    break;
                case PrinterTypeConstans.PrinterType.CP2ndG:
                    PrinterManager.Instance.CurrentCP2ndGPrinter = printer;
                    break;
                default:

                    //※ not supported
                    Library.Log.DebugLog.Info(this, "Not Supported.");
                    break;
            }
        }

        /// <summary>
        /// 現在のプリンタ種別を切り替える
        /// </summary>
        /// <param name="printerType">新規プリンタ種別</param>
        public void SwitchCurrentPrinterType(PrinterTypeConstans.PrinterType printerType)
        {
            // Firmware info is downloaded only when the type actually changes. The download runs
            // through Task.Run and is not awaited, so this method returns before it finishes.
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != printerType) {
                NeedsFirmUpdateCheck = true;

                Task.Run(() => {
                    DownloadLatestFirmInfos();
                });
            }

            // QX10↔︎CP2ndG等の種別入れ替え、キャンセルした場合の迂回リンクに備え、プリンタのスキップフラグをクリアする
            PreferenceUtil.Save("FirmUpdateSkipVersion", "");

            // The type is written even when it is unchanged, after the skip-version preference has
            // been cleared, which happens on every call.
            App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType = printerType;
        }

        /// <summary>
        /// 現在の指定したプリンタ種別のプリンタデータを取得する
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public PrinterData GetCurrentPrinter(PrinterTypeConstans.PrinterType printerType)
        {
            // Stays null for Debug or any type other than QX10 and CP2ndG, so callers of those
            // types receive null.
            PrinterData printer = null;

            switch (printerType) {
                case PrinterTypeConstans.PrinterType.QX10:
                    printer = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentQX10Printer;
                    break;

                case PrinterTypeConstans.PrinterType.CP2ndG:
                    printer = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentCP2ndGPrinter;
                    break;
				
                default: 
                    //※ not supported
                    break;
            }

            return printer;
        }

        // プリンタが見つからなかった時のメッセージ取得
        public static string GetPrinterNotFoundMessage(PrinterTypeConstans.PrinterType printerType)
        {
            // The iOS text is the default and is kept on every platform except Android; on Android
            // it is replaced by a text chosen by precise-location permission. For example, CP2ndG
            // on Android without that permission gives ms_Printer_Not_Found_CP2ndG_Android.
            string message  = (printerType == PrinterTypeConstans.PrinterType.CP2ndG)? LocalizeStrings.ms_Printer_Not_Found_CP2ndG_iOS : LocalizeStrings.ms_Printer_Not_Found_iOS;

            if (Device.RuntimePlatform == Device.Android) {
                // DependencyService returns the platform's registered IPermissions implementation,
                // which answers the precise-location question.
                var perm = DependencyService.Get<IPermissions>();
                if (perm.IsPossibleUsePreciseLocation()) {
                    // Android12で正確な位置情報の権限がある場合
                    message = (printerType == PrinterTypeConstans.PrinterType.CP2ndG) ? LocalizeStrings.ms_Printer_Not_Found_CP2ndG_Android12 : LocalizeStrings.ms_Printer_Not_Found_Android12;
                } else {
                    // Android10以下 or Android12でかつ正確な位置情報の権限がない場合
                    message = (printerType == PrinterTypeConstans.PrinterType.CP2ndG) ? LocalizeStrings.ms_Printer_Not_Found_CP2ndG_Android : LocalizeStrings.ms_Printer_Not_Found_Android;
                }
            }

            return message; 
        }

        /// <summary>
        /// スリープ
        /// </summary>
        public void OnSleep()
        {
            _print.OnSleep();
        }
        
        /// <summary>
        /// 再開
        /// </summary>
        public void OnResume()
        {
            _print.OnResume();
        }

        // ◆◆◆ 検索 ◆◆◆ 
        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="printerType">プリンタ種別</param>
        /// <param name="searchAddress">検索対象IP/SSID</param>
        /// <param name="OnFind">発見毎に呼ばれるメソッド</param>
        public async Task SearchAsync(PrinterTypeConstans.PrinterType printerType, string searchAddress, System.Action<PrinterData> OnFind)
        {
            // The field is non-null only while a search is running, so CancelSearch does nothing
            // at other times. If the search throws, the field stays set. A search started
            // meanwhile keeps the field.
            var search = _search = new PrinterSpec.Search();
            await search.SearchAsync(printerType, searchAddress, OnFind);
            // For example, search A is running and search B starts: the field now points to B, A's
            // check fails when it finishes, and CancelSearch still reaches B.
            if (_search == search)
            {
                _search = null;
            }
        }
        
        /// <summary>
        /// 検索キャンセル
        /// </summary>
        public void CancelSearch()
        {
            // The null-conditional call makes this a no-op when no search is stored.
            _search?.CancelSearch();
        }

        // ◆◆◆ 更新 ◆◆◆ 

        /// <summary>
        /// ファームアップ
        /// </summary>
        /// <returns></returns>
        public async Task<bool> UpdateAsync()
        {
            PrinterTypeConstans.PrinterType printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            switch (printerType) {
                case PrinterTypeConstans.PrinterType.QX10:
                case PrinterTypeConstans.PrinterType.CP2ndG: {
                        // The Update object is kept in the field only for the duration of the
                        // await, which lets CancelUpdate act on it while it runs.
                        _update = new PrinterSpec.Update();
                        PrinterData printer = GetCurrentPrinter(printerType);
                        bool result = await _update.UpdateAsync(printer);
                        _update = null;

                        // ◆◆◆ターゲット保存 ◆◆◆ 
                        if (result) {
                            // The printer data for this type is saved through PrinterManager only
                            // when the update reports success; on false nothing is saved.
                            PrinterManager.Instance.Save(printerType);
                        }

                        return result;
                    }

                default:

                    //※ not supported
                    Library.Log.DebugLog.Info(this, "Not Supported.");
                    // Debug and any other type return false without contacting a printer.
                    return false;
            }
        }

        /// <summary>
        /// ファームアップキャンセル
        /// </summary>
        public void CancelUpdate()
        {
            _update?.CancelUpdate();
        }

        // ◆◆◆ 印刷 ◆◆◆ 

        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="printImages">印刷画像リスト</param>
        /// <param name="printSettings">印刷設定値（LayoutCondition）</param>
        /// <param name="isRestart">再印刷</param>
        /// <param name="restartPageNo"></param>
        /// <param name="OnUpdatePrintStatus"></param>
        /// <param name="prepareCancelSource"></param>
        /// <returns></returns>
        public async Task<PrinterPrintResult> PrintAsync(List<PrintHistory.HistoryImage> printImages, List<PrintAttributes> printSettings, bool isRestart, int restartPageNo, System.Action<PrinterStatus> OnUpdatePrintStatus, CancellationTokenSource prepareCancelSource)
        {
            // The call is forwarded unchanged to the shared print worker, including the caller's
            // CancellationTokenSource for the preparation stage.
            return await _print.PrintAsync(printImages, printSettings, isRestart, restartPageNo, OnUpdatePrintStatus, prepareCancelSource);
        }

        /// <summary>
        /// リターナブルエラー復帰
        /// </summary>
        /// <returns></returns>
        public async Task ReturnableErrorResumePrintAsync()
        {
            await _print.ReturnableErrorResumePrintAsync();
        }

        /// <summary>
        /// 印刷キャンセル
        /// </summary>
        public void CancelPrint()
        {
            _print.CancelPrint();
        }
        
        // ◆◆◆ パスワード変更 ◆◆◆ 

        /// <summary>
        /// パスワード変更
        /// </summary>
        /// <param name="newPassword">新規パスワード</param>
        /// <returns></returns>
        public async Task<PrinterConstants.ChangeSettingResultType> ChangePasswordAsync(string newPassword)
        {
            PrinterTypeConstans.PrinterType printerType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;
            switch (printerType) {
                case PrinterTypeConstans.PrinterType.QX10:
                case PrinterTypeConstans.PrinterType.CP2ndG: {
                        // An update of the current printer runs first, through the same singleton,
                        // and its boolean result is ignored, so the password change proceeds even
                        // when the update returned false.
                        await PrinterService.Instance.UpdateAsync();
                        _changePassword = new PrinterSpec.ChangePassword();
                        PrinterData printer = GetCurrentPrinter(printerType);
                        // The printer's type and IP address are read only after that update has
                        // finished, so any changes it made are the ones used for the password
                        // request.
                        PrinterConstants.ChangeSettingResultType result = await _changePassword.ChangePasswordAsync(printer.PrinterType, printer.IpAddress, newPassword);
                        _changePassword = null;
                        return result;
                    }

                default:

                    //※ not supported
                    Library.Log.DebugLog.Info(this, "Not Supported.");
                    // Unsupported types get GeneralError without any printer being contacted.
                    return PrinterConstants.ChangeSettingResultType.GeneralError;
            }
        }

        /// <summary>
        /// パスワード変更キャンセル
        /// </summary>
        public void CancelChangePassword()
        {
            _changePassword?.CancelChangePassword();
        }

        // ◆◆◆ ファーム ◆◆◆ 
        /// <summary>
        /// ファームアップが必要かどうか
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public PrinterFirmupServiceConstants.FirmupStatus NeedsFirmup(PrinterTypeConstans.PrinterType printerType)
        {
            // This and the firmware methods below add no logic of their own; each one calls the
            // PrinterFirmupService singleton and returns its result as is.
            return PrinterFirmupService.Instance.NeedsFirmup(printerType);
        }

        /// <summary>
        /// ファームアップ対象プリンタかを判定する
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public bool FirmupSupportedPrinter(PrinterTypeConstans.PrinterType printerType)
        {
            return PrinterFirmupService.Instance.FirmupSupportedPrinter(printerType);
        }

        /// <summary>
        /// 最新ファームウェア情報（json）をダウンロードし解析してファーム情報を再作成し永続化する
        /// </summary>
        /// <returns></returns>
        public void DownloadLatestFirmInfos()
        {
            // The download runs synchronously on the caller's thread; SwitchCurrentPrinterType
            // avoids blocking by wrapping this call in Task.Run.
            PrinterFirmupService.Instance.DownloadLatestFirmInfos();
        }

        /// <summary>
        /// ファームウェアバージョンを比較し、新規ファームがあるかどうか、何分毎のチェックするかを取得する
        /// </summary>
        /// <param name="printerType">プリンタ種別</param>
        /// <returns></returns>
        public PrinterFirmupServiceConstants.FirmupStatus CompareFirmVersion(PrinterTypeConstans.PrinterType printerType)
        {
            return PrinterFirmupService.Instance.CompareFirmVersion(printerType);
        }

        /// <summary>
        /// ダウンロード済みのファームウェアがあるかどうか
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public bool IsDownloadCompletedFirmware(PrinterTypeConstans.PrinterType printerType)
        {
            return PrinterFirmupService.Instance.IsDownloadCompletedFirmware(printerType);
        }

        /// <summary>
        /// ファーム情報のファームウェアファイルとハッシュ値をダウンロードし、ローカルファイルパスを生成する
        /// </summary>
        /// <param name="firmwareDetail"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        public async Task<PrinterFirmupServiceConstants.FirmupDownloadStatus> DownloadFirmAsync(FirmwareDetail firmwareDetail, Action<double> progressCallback)
        {
            return await PrinterFirmupService.Instance.DownloadFirmwareAsync(firmwareDetail, progressCallback);
        }

        /// <summary>
        /// ダウンロードキャンセル
        /// </summary>
        public void CancelDownloadFirm()
        {
            // Download and transfer cancellation are handled by the firmware service itself,
            // unlike search, update and password change, which are cancelled through fields of
            // this class.
            PrinterFirmupService.Instance.CancelDownloadFirm();
        }

        /// <summary>
        /// ファームアップ実施
        /// </summary>
        /// <returns></returns>
        public async Task<PrinterConstants.FirmupResultType> FirmupAsync(string firmupFilePath, Action<double> progressCallback)
        {
            return await PrinterFirmupService.Instance.FirmupAsync(firmupFilePath, progressCallback);
        }

        /// <summary>
        /// ファームアップファイル転送キャンセル
        /// </summary>
        /// <returns></returns>
        public void CancelTransferFirm()
        {
            PrinterFirmupService.Instance.CancelTransferFirm();
        }

        /// <summary>
        /// プリンタ種別のファームウェア情報を取得する
        /// </summary>
        /// <param name="printerType">プリンタ種別</param>
        /// <returns>ファームウェア情報</returns>
        public FirmwareDetail GetFirmDetail(PrinterTypeConstans.PrinterType printerType)
        {
            return PrinterFirmupService.Instance.GetFirmDetail(printerType);
        }

        /// <summary>
        /// ファームウェアファイルの削除
        /// </summary>
        /// <param name="firmupDetail">ファームウェア情報</param>
        public void DeleteFirmwareFile(FirmwareDetail firmupDetail)
        {
            PrinterFirmupService.Instance.DeleteFirmwareFile(firmupDetail);
        }
    }
}
