/*
 * Keeps one list of firmware details per printer type, checks a remote XML index to see whether
 * the connected printer needs new firmware, downloads the firmware file and three HTML pages into
 * a per-printer folder, and hands the file to Firmup for transfer. At construction the list is
 * filled only from .cnn files already on disk. NeedsFirmup or DownloadLatestFirmInfos then fetch
 * the index and the per-printer detail XML and merge them into the same list through
 * UpdateFirmList. After that, GetFirmDetail, CompareFirmVersion and IsDownloadCompletedFirmware
 * read cached state without network access. All three HTTP helpers follow 302 redirects with a
 * one-second pause between hops. Each long-running step has a cancel method that reaches it
 * through a field that is set only while the step runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using FENLEDEX.Library.Common.HTTP;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using Xamarin.Forms;
using static FENLEDEX.Library.Constants.PrinterFirmupServiceConstants;
using static FENLEDEX.Constants.PrinterConstants;

namespace FENLEDEX.Models.Printer.PrinterSpec.PrinterFirmup
{
    /// <summary>
    /// Printer firmup service.
    /// プリンターファームアップサービス
    /// </summary>
    public class PrinterFirmupService
    {
        /// <summary>
        /// Instance.
        /// </summary>
        private static PrinterFirmupService _instance;
        /// <summary>
        /// Guards the lazy creation in Instance. Every read of Instance takes this lock, so two
        /// threads racing on first access still receive the same object and cause only one
        /// LoadFirmFiles scan.
        /// </summary>
        private static Object _instanceCreateLocker = new Object();
        public static PrinterFirmupService Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new PrinterFirmupService();
                    }
                }
                return _instance;
            }
        }

        // 共通部ダウンロードURL
        // non staging
        private static readonly string FirmupNonStagingUrl = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_FIRMWARE_URL", "https://download.example/rmds/ic/firmware/selphy_urltable.xml");
        // staging
        private static readonly string FirmupStagingUrl = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_FIRMWARE_STAGING_URL", "https://staging.example/rmds/ic/firmware/selphy_urltable.xml");

        /// <summary>
        /// Base folders of the two printer types that have one. GetFirmupDirectory appends "Firmup"
        /// to them, and every firmware and HTML download for a type lands in that single subfolder.
        /// </summary>
        private readonly string _printerCP1500DirPath =
            FENLEDEX.Models.FileAccess.PathEx.GetDirectoryPath(DirectoryKey.PrinterCP1500);
        private readonly string _printerQX10DirPath = 
            FENLEDEX.Models.FileAccess.PathEx.GetDirectoryPath(DirectoryKey.PrinterQX10);

        // リトライのインターバル（ms）
        private const int SleepInterval = 1000;

        /// <summary>
        /// For download operation cancel.
        /// </summary>
        private CancellationTokenSource _cancelSource;

        // ファームアップ対象のファームアップ詳細情報リスト
        private List<FirmwareDetail> _firmwareList = new List<FirmwareDetail>();

        /// <summary>
        /// File for firmup operation.
        /// </summary>
        private Firmup _firmup;

        /// <summary>
        /// ファームアップファイルのダウンロードフォルダ名。
        /// </summary>
        private readonly string _firmDirName = "Firmup";

        #region Public method

        /// <summary>
        /// Constructor, prepare files.
        /// コンストラクタ。
        /// </summary>
        public PrinterFirmupService()
        {
            // すでにダウンロード済みのファームだけ判定したいので、サーバーからのリストは取得しない。
            LoadFirmFiles();
        }

        #region ファーム情報取得

        /// <summary>
        /// 最新のダウンロードで取得した全ファームアップ情報をリストへ保持する。
        /// </summary>
        public void DownloadLatestFirmInfos()
        {
            FirmwareList firmwareList;

            // The index is fetched once and then reused for every supported printer type, rather
            // than being requested once per printer.
            var status = DownloadLatestFirmInfoRoot(out firmwareList);

            if (status == FirmupDownloadStatus.Ok)
            {
                foreach (var printer in PrinterFirmupServiceConstants.FirmupEnablePrinterUsbIdDictionary)
                {
                    // IDs are matched case-insensitively, the same way GetFirmDetail and
                    // UpdateFirmList match them.
                    var firm = firmwareList?.FirmwareItems?.Find(item => item.Id.Equals(printer.Value,StringComparison.OrdinalIgnoreCase));

                    if (firm != null)
                    {
                        // The returned status is dropped. A failure for one printer type only
                        // means that type gets no server detail in the list; the loop still goes
                        // on to the other types.
                        DownloadLatestFirmInfoNode(printer.Key, firm);
                    }
                    else
                    {
                        DebugLog.Info(this, "Firmware Detail is not found.");
                    }
                }
            }
            else
            {
                DebugLog.Info(this, "Firmware Info is not found.");
            }
        }

        /// <summary>
        /// ファームアップ要否確認
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public FirmupStatus NeedsFirmup(PrinterTypeConstans.PrinterType printerType)
        {
            // Checks run from cheapest to most costly: dictionary lookup, then cached printer
            // data, then the network index. An unsupported type gives CannotJudge, and any later
            // missing piece gives Unknown.
            if (false == FirmupSupportedPrinter(printerType))
            {
                DebugLog.Info(this, "Not suppoerted pritner.");
                return FirmupStatus.CannotJudge;
            }

            // プリンターの情報を取得
            PrinterData printerData = PrinterService.Instance.GetCurrentPrinter(printerType);
            if (printerData == null)
            {
                DebugLog.Info(this, "Printer data is null.");
                return FirmupStatus.Unknown;
            }

            // ファームアップ情報をネットから取得する
            FirmwareList firmwareList;
            if (DownloadLatestFirmInfoRoot(out firmwareList) != FirmupDownloadStatus.Ok)
            {
                DebugLog.Info(this, "Firmware list is not found.");
                return FirmupStatus.Unknown;
            }

            // ファームアップ対象プリンターのファームアップ詳細取得HTMLのURLを取得する
            string usbDeviceId = PrinterFirmupServiceConstants.FirmupEnablePrinterUsbIdDictionary[printerType];
            // The dictionary indexer just above cannot throw, because the key was confirmed at the
            // start of this method.
            var firmwareItem = firmwareList?.FirmwareItems?.Find(item => item.Id.Equals(usbDeviceId, StringComparison.OrdinalIgnoreCase));

            if (firmwareItem == null)
            {
                DebugLog.Info(this, "Devide id not found.");
                return FirmupStatus.Unknown;
            }

            // Right after a transfer the printer still reports its old version: the version sent
            // (TmpExtFirmVersion) is compared, as CompareFirmVersion does.
            if (false == Firmup.NeedsFirmup(printerData, firmwareItem.ExtVersion, true))
            {
                DebugLog.Info(this, "Printer firmware is up to date.");
                return FirmupStatus.NoNeedsFirmup;
            }

            // The detail XML and HTML pages are fetched only when the printer is behind. A
            // NoNeedsFirmup result therefore leaves _firmwareList unchanged by the server.
            if (DownloadLatestFirmInfoNode(printerType, firmwareItem) != FirmupDownloadStatus.Ok)
            {
                DebugLog.Info(this, "Firmware detail is not found.");
                return FirmupStatus.Unknown;
            }

            // Reached only after the detail was parsed, its three HTML pages saved and the detail
            // merged into the list. A caller that gets NeedsFirmup can therefore read
            // GetFirmDetail for this type right away.
            return FirmupStatus.NeedsFirmup;
        }

        /// <summary>
        /// ファームアップ対象のプリンターかどうかを確認する。
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public bool FirmupSupportedPrinter(PrinterTypeConstans.PrinterType printerType)
        {
            
            // Membership in the USB ID dictionary is the only test. NeedsFirmup, GetFirmDetail and
            // FirmupAsync all gate on it.
            if (PrinterFirmupServiceConstants.FirmupEnablePrinterUsbIdDictionary.ContainsKey(printerType))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// 最新の情報より最新かどうかをチェックする。
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public FirmupStatus CompareFirmVersion(PrinterTypeConstans.PrinterType printerType)
        {
            // Network-free counterpart of NeedsFirmup: it compares against the cached detail
            // instead of the server index. It stays Unknown when either the printer data or the
            // cached detail is missing, for example right after construction when no .cnn file was
            // on disk.
            FirmupStatus status = FirmupStatus.Unknown;

            // プリンターの情報を取得
            PrinterData printerData = PrinterService.Instance.GetCurrentPrinter(printerType);

            // ファームアップ情報をリストから取得する
            FirmwareDetail firmDetail = GetFirmDetail(printerType);

            if (printerData != null && firmDetail != null)
            {
                if (Firmup.NeedsFirmup(printerData, firmDetail.ExtVersion,true))
                {
                    status = FirmupStatus.NeedsFirmup;
                }
                else
                {
                    status = FirmupStatus.NoNeedsFirmup;
                }
            }
            else
            {
                DebugLog.Info(this, "Firmware Info is not found.");
            }

            return status;
        }

        /// <summary>
        /// ファームアップファイルをダウンロード済みかどうかチェックする
        /// </summary>
        /// <param name="printerType"></param>
        /// <returns></returns>
        public bool IsDownloadCompletedFirmware(PrinterTypeConstans.PrinterType printerType)
        {
            // Returns false for an unsupported type or when no detail is cached; otherwise the
            // answer comes from Firmup.IsDownloadedFirmware.
            bool result = false;

            FirmwareDetail firmDetail = GetFirmDetail(printerType);

            if (firmDetail != null)
            {
                result = Firmup.IsDownloadedFirmware(firmDetail);
            }

            return result;
        }

        /// <summary>
        /// 指定プリンターのサーバー公開済みファームアップ状態詳細情報を取得する。
        /// </summary>
        /// <param name="currentPrinterType"></param>
        /// <returns></returns>
        public FirmwareDetail GetFirmDetail(PrinterTypeConstans.PrinterType currentPrinterType)
        {
            // Returns the first list entry whose Id matches the printer's USB ID, ignoring case.
            // Every Add goes through UpdateFirmList, which keeps at most one entry per Id, so
            // "first" is also "only".
            FirmwareDetail firmDetail  = null;

            if (FirmupSupportedPrinter(currentPrinterType))
            {
                string usbDeviceId = PrinterFirmupServiceConstants.FirmupEnablePrinterUsbIdDictionary[currentPrinterType];

                firmDetail = _firmwareList?.Find(item => item.Id.Equals(usbDeviceId, StringComparison.OrdinalIgnoreCase));
            }
            else
            { 
                DebugLog.Info(this, "Not suppoerted pritner.");
            }

            return firmDetail;
        }

        /// <summary>
        /// ファームの展開先、バックアップファイルを削除する。
        /// </summary>
        public void DeleteFirmwareFile(FirmwareDetail firmupDetail)
        {
            // ファームアップ情報の削除処理
            if (firmupDetail != null && _firmwareList.Contains(firmupDetail))
            {
                // Acts only on details held in the list, and removes only the .cnn file. The
                // detail stays in the list with its FirmwareFilePath unchanged, and the HTML pages
                // are left in place. Delete errors are logged and swallowed.
                if (FileEx.Exists(firmupDetail.FirmwareFilePath))
                {
                    try
                    {
                        FileEx.DeleteFile(firmupDetail.FirmwareFilePath);
                    }
                    catch(Exception ex)
                    {
                        DebugLog.Error(this, ex);
                    }
                }
            }
        }
        #endregion

        #region ファーム転送
        /// <summary>
        /// 指定したファイルを指定したプリンターへファーム転送する。
        /// </summary>
        /// <param name="firmupFilePath">ファームアップファイルパス</param>
        /// <param name="progressCallback"></param>
        public async Task<FirmupResultType> FirmupAsync(string firmupFilePath, Action<double> progressCallback)
        {
            // Stays GeneralError when the current type is unsupported or has no printer data, so
            // the caller gets a failure result without any transfer being tried.
            FirmupResultType result = FirmupResultType.GeneralError;

            PrinterTypeConstans.PrinterType currentPrinterType = App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType;

            if (FirmupSupportedPrinter(currentPrinterType))
            {
                PrinterData printer = PrinterService.Instance.GetCurrentPrinter(currentPrinterType);

                if(printer != null)
                {
                    var firmup = new Firmup();

                    // Stored so that CancelTransferFirm can reach the running transfer. It is
                    // cleared after the await, so a cancel call made after the transfer does
                    // nothing.
                    _firmup = firmup;

                    result = await firmup.FirmupAsync(printer, firmupFilePath, progressCallback);

                    _firmup = null;

                    // 成功しているときは、ファーム更新用に履歴として保持しておく。
                    if (result == FirmupResultType.Ok)
                    {
                        var firmDetail = GetFirmDetail(currentPrinterType);
                        if (firmDetail != null)
                        {
                            // The version comes from the cached detail for the current type, not
                            // from the transferred file, so it is whatever GetFirmDetail holds at
                            // this moment. When no detail is cached, nothing is recorded.
                            printer.TmpExtFirmVersion = firmDetail.ExtVersion;
                        }
                    }
                    else
                    {
                        DebugLog.Info(this, "Printer Firm Update Failed.");
                    }
                }
                else
                {
                    DebugLog.Info(this, "Printer Data is null.");
                }
            }
            else
            {
                DebugLog.Info(this, "Not Supported.");
            }

            return result;
        }

        /// <summary>
        /// ファーム転送を中断する。
        /// </summary>
        public void CancelTransferFirm()
        {
            // Does nothing when no transfer is running, because _firmup is set only around the
            // awaited transfer.
            _firmup?.CancelFirmup();
        }

        /// <summary>
        /// ファームダウンロード
        /// </summary>
        /// <param name="firmwareDetail">Firmup detail.</param>
        /// <param name="progressCallback">Progress callback.</param>
        /// <returns></returns>
        public async Task<FirmupDownloadStatus> DownloadFirmwareAsync(FirmwareDetail firmwareDetail, Action<double> progressCallback)
        {
            // A new token source is created for each download, so a cancel from an earlier
            // download cannot affect this one.
            _cancelSource = new CancellationTokenSource();

            var cancelToken = _cancelSource.Token;

            try
            {
                return await DownloadFirmware(firmwareDetail, progressCallback, cancelToken);
            }
            finally
            {
                // Disposing and clearing the source in finally means CancelDownloadFirm, called
                // after completion or failure, finds null and does nothing.
                _cancelSource?.Dispose();
                _cancelSource = null;
            }
        }

        /// <summary>
        /// ファームダウンロードを中断する。
        /// </summary>
        public void CancelDownloadFirm()
        {
            // DownloadFirmware checks the token only after each chunk has been written. The chunk
            // in progress finishes, then the Cancel status is set and the partial file is deleted.
            _cancelSource?.Cancel();
        }

        #endregion

        #endregion

        #region Private method

        /// <summary>
        /// ダウンロードする共通部のURLを返す
        /// </summary>
        /// <returns></returns>
        private string FirmupUrl
        {
            get
            {
                // Evaluated on every read. The non-staging URL is the default, and it is also kept
                // when the check throws or the application link manager reports anything other
                // than OpenPossible.
                string url = FirmupNonStagingUrl;
                try
                {
                    // ファームアップダミーが存在すれば、staging環境を叩く。（preview版）
                    Action checkStagingUrl = () =>
                    {
                        if (DependencyService.Get<ApplicationLink.IApplicationLinkManager>().CanOpenApplication(ApplicationLink.LinkApplication.FirmupDummy).Result == ApplicationLink.CanOpenApplicationStatus.OpenPossible)
                        {
                            url = FirmupStagingUrl;
                        }
                    };

                    // The CanOpenApplication query runs on the main thread. From a background
                    // thread the getter blocks until the main thread has run the check, so every
                    // index download waits on the main thread.
                    if (Xamarin.Essentials.MainThread.IsMainThread)
                    {
                        checkStagingUrl();
                    }
                    else
                    {
                        Device.InvokeOnMainThreadAsync(checkStagingUrl).Wait();
                    }
                }
                catch (Exception ex)
                {
                    DebugLog.Error(this, ex);
                }
                
                return url;
            }    
        }

        /// <summary>
        /// ファームアップファイルのダウンロードパスを返す
        /// </summary>
        /// <param name="printerType">Printer type.</param>
        /// <returns>The firmup directory.</returns>
        private string GetFirmupDirectory(PrinterTypeConstans.PrinterType printerType)
        {
            // Only CP1500 and QX10 have folders. Any other type gets an empty string, which
            // DownloadHtmlFiles and DeleteDownloadedFiles treat as "no folder".
            switch (printerType)
            {
                case PrinterTypeConstans.PrinterType.CP1500:
                {
                    return Path.Combine(_printerCP1500DirPath,_firmDirName);
                }
                case PrinterTypeConstans.PrinterType.QX10:
                {
                    return Path.Combine(_printerQX10DirPath,_firmDirName);
                }
                 
            } 
            return String.Empty;
        }

        /// <summary>
        /// 指定プリンターの最新ファームウェア情報の取得を行い、サーバーの状態を返す。
        /// </summary>
        /// <param name="firmwareList">Firmware list.</param>
        /// <returns></returns>
        private FirmupDownloadStatus DownloadLatestFirmInfoRoot(out FirmwareList firmwareList)
        {
            // The out parameter always receives this object, even on failure. Callers get a
            // non-null list but must check the status before trusting FirmwareItems.
            FirmwareList tmpFirmwareList = new FirmwareList();

            FirmupDownloadStatus result =  HttpGetXmlRequest(FirmupUrl,
                (xml) =>
                    {
                        try
                        {
                            var doc = XDocument.Parse(xml);
                            
                            // Expects a firmwarelist root with item children, each carrying id and
                            // version attributes and a url child. A missing element or attribute
                            // makes .Value or Elements throw inside this try, and ToList forces
                            // the lazy projection here, so the result is Ng.
                            tmpFirmwareList.FirmwareItems = doc.Element("firmwarelist").Elements("item").Select(item => new FirmwareItem
                            {
                                Id = item.Attribute("id").Value,
                                ExtVersion = item.Attribute("version").Value,
                                FirmwareDetailUrl = item.Element("url").Value
                            }).ToList();

                            // A well-formed but empty index returns WrongFileOrUrl instead of Ok,
                            // so callers never go on with no items.
                            if (tmpFirmwareList.FirmwareItems.Count > 0)
                            {
                                return FirmupDownloadStatus.Ok;
                            }
                            else
                            {
                                return FirmupDownloadStatus.WrongFileOrUrl;
                            }
                        }
                        catch (Exception e)
                        {
                            DebugLog.Info(this, e.Message);
                            return FirmupDownloadStatus.Ng;
                        }
                    });
            firmwareList = tmpFirmwareList;
            return result;
        }

        /// <summary>
        /// 指定プリンターの最新ファームウェア詳細情報の取得を行い、サーバーの状態を返す。
        /// </summary>
        /// <param name="printerType">Printer type.</param>
        /// <param name="firmwareItem">Firmware item.</param>
        /// <returns></returns>
        private FirmupDownloadStatus DownloadLatestFirmInfoNode(PrinterTypeConstans.PrinterType printerType, FirmwareItem firmwareItem)
        {
            // Three stages, each run only if the previous one returned Ok: parse the detail XML,
            // download the HTML pages, merge into the list. firmwareDetail is set only inside the
            // callback, so it is read only after an Ok parse.
            FirmwareDetail firmwareDetail = null;
            // 成功している状態に初期化
            FirmupDownloadStatus downloadStatus = FirmupDownloadStatus.Ok;

            downloadStatus = HttpGetXmlRequest(firmwareItem.FirmwareDetailUrl,
                (xml) =>
                {
                    try
                    {
                        // Expects an item root with id and version attributes and firmware,
                        // filesize, changes, eula and caution children. A missing child or a
                        // non-integer filesize throws and gives Ng.
                        var item = XDocument.Parse(xml).Element("item");
                        firmwareDetail = new FirmwareDetail
                        {
                            Id = item.Attribute("id").Value,
                            ExtVersion = item.Attribute("version").Value,
                            FirmwareUrl = item.Element("firmware").Value,
                            FileSize = int.Parse(item.Element("filesize").Value),
                            ChangesUrl = item.Element("changes").Value,
                            EulaUrl = item.Element("eula").Value,
                            CautionUrl = item.Element("caution").Value,
                            PrinterType = printerType
                        };
                        return FirmupDownloadStatus.Ok;
                    }
                    catch (Exception e)
                    {
                        DebugLog.Info(this, e.Message);
                        return FirmupDownloadStatus.Ng;
                    }
                });
            if (downloadStatus == FirmupDownloadStatus.Ok)
            {
                // HTMLファイルのダウンロード
                downloadStatus = DownloadHtmlFiles(firmwareDetail);
            }
            // A detail whose HTML downloads failed never enters the list, so server-sourced
            // entries always carry all three HTML paths.
            if (downloadStatus == FirmupDownloadStatus.Ok)
            {
                // ファームアップUIとして表示するためにOKでも追加しておく。
                UpdateFirmList(firmwareDetail);
            }

            return downloadStatus;
        }

        /// <summary>
        /// HTTP Getで変数URLのXMLダウンロードとStatusをパース
        /// </summary>
        /// <param name="url"></param>
        /// <param name="xmlCallback"></param>
        /// <returns></returns>
        private FirmupDownloadStatus HttpGetXmlRequest(string url, Func<string, FirmupDownloadStatus> xmlCallback)
        {
            // Runs synchronously: the response body is read with GetResult, and redirects pause
            // with Thread.Sleep, so the calling thread is blocked for the whole exchange.
            FirmupDownloadStatus downloadStatus = FirmupDownloadStatus.Ok;

            string urlStr = url;
            try
            {
                bool loop;
                do
                {
                    loop = false;
                    UriBuilder uriBuilder = new UriBuilder(urlStr);
                    using (HttpResponseMessage response = HttpUtils.HttpGetRequest(uriBuilder.Uri))
                    {
                        // A 200 response returns the callback's status, and an exception thrown by
                        // the callback becomes WrongFileOrUrl. Any status other than 200 or 302 is
                        // WrongFileOrUrl, and an exception from the URI or the request becomes Ng.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            try
                            {
                                var xml = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                                downloadStatus = xmlCallback.Invoke(xml);
                            }
                            catch (Exception e)
                            {
                                DebugLog.Info(this, "xmlCallback exception " + e.Message);
                                downloadStatus = FirmupDownloadStatus.WrongFileOrUrl;
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Found) // リダイレクト
                        {
                            // On a 302 the loop rebuilds the URI from the Location header, waits
                            // SleepInterval (1000 ms) and requests again. ReDirect is only an
                            // interim value, because the next pass overwrites it.
                            urlStr = response.Headers.Location.ToString();
                            downloadStatus = FirmupDownloadStatus.ReDirect;
                            loop = true;
                        }
                        else
                        {
                            downloadStatus = FirmupDownloadStatus.WrongFileOrUrl;
                        }

                        if (loop)
                        {
                            Thread.Sleep(SleepInterval);
                        }
                    }
                } while (loop);
            }
            catch (Exception ex)
            {
                downloadStatus = FirmupDownloadStatus.Ng;
                DebugLog.Error(this, ex);
            }
            return downloadStatus;
        }

        /// <summary>
        ///  ファームアップHTMLファイルをダウンロードする。成功したらファームアップ詳細情報になる。
        /// </summary>
        /// <param name="firmwareDetail"></param>
        /// <returns></returns>
        private FirmupDownloadStatus DownloadHtmlFiles(FirmwareDetail firmwareDetail)
        {
            // Returns Ng for a null detail or an empty folder path. Otherwise it fetches
            // change.html, caution.html and eula.html in that order, and the first failure skips
            // the rest.
            FirmupDownloadStatus status = FirmupDownloadStatus.Ng;

            if (firmwareDetail != null)
            {
                string directoryPath = GetFirmupDirectory(firmwareDetail.PrinterType);

                if (string.IsNullOrEmpty(directoryPath))
                {
                    status = FirmupDownloadStatus.Ng;
                }
                else
                {
                    try
                    {
                        if (!FileEx.Exists(directoryPath))
                        {
                            FileEx.CreateDirectory(directoryPath);
                        }

                        // 一旦空文字の状態にしておく。
                        firmwareDetail.ChangesHtmlFilePath = string.Empty;
                        firmwareDetail.CautionHtmlFilePath = string.Empty;
                        firmwareDetail.EulaHtmlFilePath = string.Empty;

                        string changesFilePath;
                        string cautionFilePath = string.Empty;
                        string eulaFilePath = string.Empty;

                        // The fixed file names give each printer type a single set of pages. A new
                        // download overwrites the previous set whatever its version.
                        changesFilePath = Path.Combine(directoryPath, "change.html");

                        status = DownloadHtmlFile(firmwareDetail.ChangesUrl, changesFilePath);

                        if (status == FirmupDownloadStatus.Ok)
                        {
                            cautionFilePath = Path.Combine(directoryPath, "caution.html");

                            status = DownloadHtmlFile(firmwareDetail.CautionUrl, cautionFilePath);
                        }

                        if (status == FirmupDownloadStatus.Ok)
                        {
                            eulaFilePath = Path.Combine(directoryPath, "eula.html");

                            status = DownloadHtmlFile(firmwareDetail.EulaUrl, eulaFilePath);
                        }

                        // The paths are assigned only when all three downloads succeed, so a
                        // detail carries either all three HTML paths or none.
                        if (status == FirmupDownloadStatus.Ok)
                        {
                            firmwareDetail.ChangesHtmlFilePath = changesFilePath;
                            firmwareDetail.CautionHtmlFilePath = cautionFilePath;
                            firmwareDetail.EulaHtmlFilePath = eulaFilePath;
                        }
                        else
                        {
                            // 失敗したファイルは削除する。
                            if (FileEx.Exists(changesFilePath))
                            {
                                // Pages that did download are removed too. For example, if
                                // change.html and caution.html were saved but eula.html failed,
                                // both saved pages are deleted.
                                FileEx.DeleteFile(changesFilePath);
                            }
                            if (FileEx.Exists(cautionFilePath))
                            {
                                FileEx.DeleteFile(cautionFilePath);
                            }
                            if (FileEx.Exists(eulaFilePath))
                            {
                                FileEx.DeleteFile(eulaFilePath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to create the folder or to clean up also ends here as Ng.
                        status = FirmupDownloadStatus.Ng;
                        DebugLog.Error(this, ex);
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// 指定したファームアップ詳細情報のダウンロードフォルダを削除する。
        /// </summary>
        /// <param name="firmupDetail"></param>
        private void DeleteDownloadedFiles(FirmwareDetail firmupDetail)
        {
            // ファームアップ情報の削除処理
            if (firmupDetail != null && _firmwareList.Contains(firmupDetail))
            {
                // ダウンロードしたファイルの削除
                var directoryPath = GetFirmupDirectory(firmupDetail.PrinterType);

                // Removes the whole printer folder recursively, taking that type's .cnn file and
                // HTML pages together. It runs only for details held in the list.
                if (!string.IsNullOrEmpty(directoryPath))
                {
                    if (FileEx.Exists(directoryPath))
                    {
                        try
                        {
                            FileEx.DeleteDirectory(directoryPath, true);
                        }
                        catch (Exception ex)
                        {
                            DebugLog.Error(this, ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ファームアップファイルのダウンロードする
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private FirmupDownloadStatus DownloadHtmlFile(string url, string filePath)
        {
            // Uses the same redirect handling as HttpGetXmlRequest but writes the body to
            // filePath. A write failure gives WrongFileOrUrl rather than Ng.
            FirmupDownloadStatus downloadStatus = FirmupDownloadStatus.Ok;

            string urlStr = url;

            try
            {
                bool loop;
                do
                {
                    loop = false;
                    UriBuilder uriBuilder = new UriBuilder(urlStr);
                    using (HttpResponseMessage response = HttpUtils.HttpGetRequest(uriBuilder.Uri))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            try
                            {
                                // An existing file is deleted before writing, so a copy from an
                                // earlier download is replaced instead of being appended to or
                                // causing an error.
                                if (FileEx.Exists(filePath))
                                {
                                    FileEx.DeleteFile(filePath);
                                }
                                var s = response.Content.ReadAsStreamAsync();
                                FileEx.CreateFile(filePath, s.Result);
                                downloadStatus = FirmupDownloadStatus.Ok;
                            }
                            catch (Exception e)
                            {
                                downloadStatus = FirmupDownloadStatus.WrongFileOrUrl;
                                DebugLog.Error(this, e);
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Found) // リダイレクト
                        {
                            urlStr = response.Headers.Location.ToString();
                            downloadStatus = FirmupDownloadStatus.ReDirect;
                            loop = true;
                        }
                        else
                        {
                            downloadStatus = FirmupDownloadStatus.WrongFileOrUrl;
                        }

                        if (loop)
                        {
                            Thread.Sleep(SleepInterval);
                        }
                    }
                } while (loop);
            }
            catch (Exception ex)
            {
                downloadStatus = FirmupDownloadStatus.Ng;
                DebugLog.Error(this, ex);
            }

            return downloadStatus;
        }

        /// <summary>
        /// 引数のファームアップ詳細情報を編集する。変更されている場合のみ変更する処理
        /// リストに存在しいない場合は、リストに追加する。
        /// </summary>
        /// <param name="firmwareDetail"></param>
        private void UpdateFirmList(FirmwareDetail firmwareDetail)
        {
            if (firmwareDetail != null)
            {
                // This is the only place entries are added to the list, which is why the list
                // holds at most one entry per Id, ignoring case.
                var exitFirmupDetailList = _firmwareList?.Where(item => item.Id.Equals(firmwareDetail.Id, StringComparison.OrdinalIgnoreCase));

                if (exitFirmupDetailList != null && exitFirmupDetailList.Count() > 0)
                {
                    var firmupDetail = exitFirmupDetailList.First();

                    if (firmupDetail != null)
                    {
                        // When the versions are equal, the new values are merged into the existing
                        // object in place. Any other result, including an unparsable version,
                        // replaces the entry. For example, a disk entry 1.0.0 against a server
                        // entry 1.1.0 deletes the old .cnn and adds a detail without
                        // FirmwareFilePath.
                        if (CompareVersion(firmwareDetail.ExtVersion, firmupDetail.ExtVersion) == 0)
                        {
                            // ファーム情報が更新されている場合のみ編集する。
                            UpdateFirmListItem(firmwareDetail, ref firmupDetail);
                        }
                        else
                        {
                            // 古い方のバージョンは削除して、新規に追加する。
                            DeleteFirmwareFile(firmupDetail);
                            // The file is deleted before Remove because DeleteFirmwareFile acts
                            // only on details that are still in the list.
                            _firmwareList.Remove(firmupDetail);

                            _firmwareList.Add(firmwareDetail);
                        }
                    }
                }
                else
                {
                    // 新規ファーム情報の登録であるため、追加する。
                    _firmwareList.Add(firmwareDetail);
                }
            }
        }

        /// <summary>
        /// 指定した最新のファーム情報を古いほうの情報と比較して
        /// 変更していたら、古いほうを新しいほうに置き換える。
        /// </summary>
        /// <param name="srcFirmwareDetail"></param>
        /// <param name="destFirmwareDetail"></param>
        private void UpdateFirmListItem(FirmwareDetail srcFirmwareDetail, ref FirmwareDetail destFirmwareDetail)
        {
            // url変更
            if (!string.IsNullOrEmpty(srcFirmwareDetail.ChangesUrl) && 
                !String.Equals(destFirmwareDetail.ChangesUrl, srcFirmwareDetail.ChangesUrl))
            {
                // Only non-empty source strings and a nonzero FileSize overwrite. For example, a
                // disk-loaded detail has FirmwareFilePath and FileSize; a same-version server
                // detail adds the URLs and HTML paths but has no file path, so the merged entry
                // keeps the disk path.
                destFirmwareDetail.ChangesUrl = srcFirmwareDetail.ChangesUrl;
            }
            if (!string.IsNullOrEmpty(srcFirmwareDetail.EulaUrl) &&
                !String.Equals(destFirmwareDetail.EulaUrl, srcFirmwareDetail.EulaUrl))
            {
                destFirmwareDetail.EulaUrl = srcFirmwareDetail.EulaUrl;
            }
            if (!string.IsNullOrEmpty(srcFirmwareDetail.CautionUrl) &&
                !String.Equals(destFirmwareDetail.CautionUrl, srcFirmwareDetail.CautionUrl))
            {
                destFirmwareDetail.CautionUrl = srcFirmwareDetail.CautionUrl;
            }
            if (!string.IsNullOrEmpty(srcFirmwareDetail.FirmwareUrl) &&
                !String.Equals(destFirmwareDetail.FirmwareUrl, srcFirmwareDetail.FirmwareUrl))
            {
                destFirmwareDetail.FirmwareUrl = srcFirmwareDetail.FirmwareUrl;
            }

            // A FileSize of zero is treated as "not supplied", so it never erases a known size.
            if(srcFirmwareDetail.FileSize != 0 && destFirmwareDetail.FileSize != srcFirmwareDetail.FileSize)
            {
                destFirmwareDetail.FileSize = srcFirmwareDetail.FileSize;
            }

            // ファイルパスの変更
            if (!string.IsNullOrEmpty(srcFirmwareDetail.FirmwareFilePath) &&
                !string.Equals(destFirmwareDetail.FirmwareFilePath,srcFirmwareDetail.FirmwareFilePath))
            {
                destFirmwareDetail.FirmwareFilePath = srcFirmwareDetail.FirmwareFilePath;
            }

            if (!string.IsNullOrEmpty(srcFirmwareDetail.ChangesHtmlFilePath) &&
                !string.Equals(destFirmwareDetail.ChangesHtmlFilePath, srcFirmwareDetail.ChangesHtmlFilePath))
            {
                destFirmwareDetail.ChangesHtmlFilePath = srcFirmwareDetail.ChangesHtmlFilePath;
            }
            if (!string.IsNullOrEmpty(srcFirmwareDetail.EulaHtmlFilePath) &&
                !string.Equals(destFirmwareDetail.EulaHtmlFilePath, srcFirmwareDetail.EulaHtmlFilePath))
            {
                destFirmwareDetail.EulaHtmlFilePath = srcFirmwareDetail.EulaHtmlFilePath;
            }
            if (!string.IsNullOrEmpty(srcFirmwareDetail.CautionHtmlFilePath) &&
                !string.Equals(destFirmwareDetail.CautionHtmlFilePath, srcFirmwareDetail.CautionHtmlFilePath))
            {
                destFirmwareDetail.CautionHtmlFilePath = srcFirmwareDetail.CautionHtmlFilePath;
            }
        }

        /// <summary>
        /// ファームアップダウンロード済みファイルを走査してファームアップ情報リストを更新する。
        /// </summary>
        private void LoadFirmFiles()
        {
            // Any exception aborts the whole scan and is logged; entries merged before the
            // exception stay in the list.
            try
            {
                // プリンタータイプごとにファイルを読み込む
                foreach (var printer in PrinterFirmupServiceConstants.FirmupEnablePrinterUsbIdDictionary)
                {
                    var directoryPath = GetFirmupDirectory(printer.Key);

                    // プリンターフォルダが存在しているかどうかチェック
                    if (FileEx.Exists(directoryPath))
                    {
                        // プリンターフォルダ以下を走査する。
                        string[] firmwareExtensions = new[] { ".cnn" };

                        // Files come in ascending name order, and each one is merged by Id. For
                        // the same Id, a later file with a different version replaces the earlier
                        // entry and deletes the earlier file.
                        var files = FileEx.EnumFilesInfo(directoryPath, SearchOption.TopDirectoryOnly, firmwareExtensions, OrderBy.FileNameAsc);

                        // 取得データがnullでなければ追加していく。
                        if(files != null)
                        {
                            foreach (var file in files)
                            {
                                // Reverses the "{Id}_{ExtVersion}.cnn" name that DownloadFirmware
                                // writes. For example, "X_1.2.3.cnn" splits into "X" and
                                // "1.2.3.cnn", and dropping the extension leaves "1.2.3". A name
                                // without an underscore is skipped.
                                var strs = file.Name.Split('_');
                                if (strs.Length >= 2)
                                {
                                    // strs[0]==id、strs[1]==バージョンを含んだファイル名
                                    var id = strs[0];
                                    var extVersion = Path.GetFileNameWithoutExtension(strs[1]);
                                    var firmDetail = new FirmwareDetail
                                    {
                                        Id = id,
                                        ExtVersion = extVersion,
                                        FileSize = file.Length,
                                        FirmwareFilePath = file.FullName,
                                        PrinterType = printer.Key
                                    };
                                    UpdateFirmList(firmDetail);

                                }

                            }

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
            }
        }

        /// <summary>
        /// バージョンを比較する。
        /// </summary>
        /// <param name="srcVersionString">Source version.</param>
        /// <param name="dstVersionString">Destination version.</param>
        /// <returns></returns>
        private int CompareVersion(string srcVersionString, string dstVersionString)
        {
            // Returns -1 when the source string cannot be parsed, and 1 when only the destination
            // cannot. Otherwise it returns Version.CompareTo, which compares numerically: "1.2"
            // against "1.10" gives -1, and "1.2" against "1.2.0" gives -1 because a missing build
            // number counts lower.
            var strComp = 0;

            Version srcVersion = null;

            try
            {
                // System.Version needs two to four numeric parts, so a single-part string such as
                // "3" throws here and yields -1.
                srcVersion = new Version(srcVersionString);
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                strComp = -1;
            }

            Version dstVersion = null;

            if (strComp == 0)
            {
                try
                {
                    dstVersion = new Version(dstVersionString);
                }
                catch (Exception ex)
                {
                    DebugLog.Error(this, ex);
                    strComp = 1;
                }
            }

            if (strComp == 0)
            {
                strComp = srcVersion.CompareTo(dstVersion);
            }

            return strComp;
        }
        /// <summary>
        /// ファームをダウンロードする。
        ///  </summary>
        /// <param name="firmwareDetail"></param>
        /// <param name="progressCallback"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        private async Task<FirmupDownloadStatus> DownloadFirmware(FirmwareDetail firmwareDetail, Action<double> progressCallback, CancellationToken cancelToken)
        {
            // 受信データ(ファーム)
            string downloadSavePath = null;
            // Starts as Ng, so any path that never receives a response still reports failure.
            FirmupDownloadStatus status = FirmupDownloadStatus.Ng;

            if (firmwareDetail == null)
            {
                // A null detail returns ParameterError before any file or network access.
                return FirmupDownloadStatus.ParameterError;
            }

            // ファームダウンロード済みであればそれを判定する
            if (FileEx.Exists(firmwareDetail.FirmwareFilePath))
            {
                // An existing file counts as done, without checking its size against FileSize.
                return FirmupDownloadStatus.Ok;
            }

            string directoryPath = GetFirmupDirectory(firmwareDetail.PrinterType);
            if (!FileEx.Exists(directoryPath))
            {
                try
                {
                    FileEx.CreateDirectory(directoryPath);
                }
                catch
                {
                    return FirmupDownloadStatus.Ng;
                }
            }

            //フォームアップファイルのダウンロードパス
            string downloadFileName = string.Format(
                "{0}_{1}.cnn", 
                firmwareDetail.Id, 
                firmwareDetail.ExtVersion);

            // This name format lets LoadFirmFiles rebuild the Id and version on the next start.
            downloadSavePath = Path.Combine(directoryPath, downloadFileName);

            // Each read asks for at most a tenth of the announced size, rounded up. For example, a
            // FileSize of 1,000,005 gives a 100,001-byte buffer, and progress is reported after
            // every chunk.
            long packetSize = (long)Math.Ceiling((double)firmwareDetail.FileSize / 10);

            string urlStr = firmwareDetail.FirmwareUrl;
            
            try
            {
                bool loop;
                do
                {
                    loop = false;
                    Uri uri = new Uri(urlStr);

                    using (HttpResponseMessage response = HttpUtils.HttpGetRequest(uri))
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            try
                            {
                                using (var fs = File.Create(downloadSavePath))
                                using (var stream = await response.Content.ReadAsStreamAsync())
                                {
                                    var readsize = 0;

                                    while (true)
                                    {
                                        byte[] dest = new byte[packetSize];
                                        var size = await stream.ReadAsync(dest, 0, dest.Length);

                                        if (size == 0)
                                            break;

                                        await fs.WriteAsync(dest, 0, size);

                                        readsize += size;

                                        // キャンセル：例外が発生したら、finallyへ飛ぶ
                                        cancelToken.ThrowIfCancellationRequested();

                                        // Progress is the fraction of announced bytes received so
                                        // far. For example, 300,003 of 1,000,005 reports about
                                        // 0.3.
                                        progressCallback?.Invoke((double)readsize / firmwareDetail.FileSize);
                                    }

                                    fs.Flush();

                                    // ファイルサイズが総容量と同じ且つキャンセルしていないならOK。
                                    if (readsize == firmwareDetail.FileSize)
                                        status = FirmupDownloadStatus.Ok;
                                    else
                                        status = FirmupDownloadStatus.Ng;
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                // キャンセルが発生したときの例外
                                status = FirmupDownloadStatus.Cancel;
                            }
                            catch (Exception e)
                            {
                                status = FirmupDownloadStatus.Ng;
                                DebugLog.Error(this, e);
                            }
                            finally
                            {
                                //　キャンセルが発生したときは、ダウンロード途中で停止しているので、削除する。
                                if (status != FirmupDownloadStatus.Ok)
                                {
                                    // The using blocks sit inside the try, so the file stream is
                                    // already closed when this finally runs, which lets a partial
                                    // or cancelled file be deleted.
                                    if (FileEx.Exists(downloadSavePath))
                                    {
                                        FileEx.DeleteFile(downloadSavePath);
                                    }
                                }
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.Found) // リダイレクト
                        {
                            // A redirect repeats the whole request against the Location header
                            // after the one-second pause. A later 200 response writes to the same
                            // save path.
                            urlStr = response.Headers.Location.ToString();
                            status = FirmupDownloadStatus.ReDirect;

                            loop = true;
                        }
                        else if (response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            // Known HTTP error codes map to specific statuses so that callers can
                            // tell the causes apart; any other code is Ng.
                            status = FirmupDownloadStatus.ParameterError;
                        }
                        else if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            status = FirmupDownloadStatus.Authentication;
                        }
                        else if (response.StatusCode == HttpStatusCode.Forbidden)
                        {
                            status = FirmupDownloadStatus.PermissionNeeded;
                        }
                        else if (response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            status = FirmupDownloadStatus.ServerHttpError;
                        }
                        else if (response.StatusCode == HttpStatusCode.RequestTimeout)
                        {
                            status = FirmupDownloadStatus.ServerNoResponse;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            status = FirmupDownloadStatus.WrongFileOrUrl;
                        }
                        else
                        {
                            status = FirmupDownloadStatus.Ng;
                        }

                        if (loop)
                        {
                            Thread.Sleep(SleepInterval);
                        }
                    }
                } while (loop);
            }
            catch (Exception ex)
            {
                // An exception from building the URI or sending the request gives Ng, and
                // FirmwareFilePath is left unchanged.
                status = FirmupDownloadStatus.Ng;
                DebugLog.Error(this, ex);
            }

            if (status == FirmupDownloadStatus.Ok)
            {
                // Only a successful download records the path, so later calls for this detail take
                // the early existing-file return.
                firmwareDetail.FirmwareFilePath = downloadSavePath;
            }

            return status;
        }

        /// <summary>
        ///  リストのファーム情報を削除する
        /// </summary>
        /// <param name="firmupDetail"></param>
        private void DeleteFirmwareDetail(FirmwareDetail firmupDetail)
        {
            // ファームアップ情報の削除処理
            if (firmupDetail != null && _firmwareList.Contains(firmupDetail))
            {
                // ダウンロードしたファイルの削除
                DeleteDownloadedFiles(firmupDetail);

                // The folder is deleted before the entry is removed, because DeleteDownloadedFiles
                // acts only on details that are still in the list.
                _firmwareList.Remove(firmupDetail);
            }
        }
        #endregion
    }
}
