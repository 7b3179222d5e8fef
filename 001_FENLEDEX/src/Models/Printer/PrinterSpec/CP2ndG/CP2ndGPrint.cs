/*
 * Runs one print job on a CPNP printer and reports its state through a status callback and a
 * shared result object. PrintAsync checks for an early cancel and then runs PrintingThread on a
 * worker thread, with a cancellation source of its own that CancelPrint can trigger.
 * PrintingThread checks the parameters and polls the printer's connectless info until a socket
 * opens. It then builds one spool entry per page from the restart page onward, waits via
 * WaitStartPrint and announces the spool. SendPrintPages then polls the printer and answers each
 * request with image data, overcoat data or a control command, while UpdateCurrProgress turns the
 * printer's counters into page numbers and a progress stage. The fields _trans, _printResult and
 * the inherited _printerStatus hold the state of a single job and are reset at its start.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Overcoat;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using static FENLEDEX.Models.Printer.PrinterProtocol.CPNP.CPNPMakedata;

namespace FENLEDEX.Models.Printer.PrinterSpec.CP2ndG
{
    /// <summary>
    /// The cancellation source, the status callback, _printerStatus, IsBackground and the status
    /// helpers are not declared here, so they come from BasePrintSendOperation.
    /// </summary>
    public class CP2ndGPrint : BasePrintSendOperation
    {
        // 接続できないときのエラー回数
        private int ConnectlessErrorCount = 3;
        // CPNPアクセスクラス
        private CPNPTrans _trans = new CPNPTrans();
        // 画像レンダラ
        private PrinterPrintImageRenderer _renderer = new PrinterPrintImageRenderer();
        // プリント結果
        private PrinterPrintResult _printResult = new PrinterPrintResult();

        /// <summary>
        /// prepareCancelSource is checked only once, before the job starts; cancelling after that
        /// must go through CancelPrint, which acts on the internal source created below.
        /// </summary>
        public Task<PrinterPrintResult> PrintAsync(CP2ndGPrintParams param,
            Action<PrinterStatus> changeStatusCallback, CancellationTokenSource prepareCancelSource)
        {
            // CP2ndG用プリント。
            // パラメータを使用してプリント処理を行う。
            if (prepareCancelSource.IsCancellationRequested)
            {
                // The shared result object is reset and returned synchronously, so no socket is
                // opened and the callback is never stored.
                _printResult.Init();
                _printResult.Result = PrinterConstants.PrintResultType.Cancel;
                return Task.FromResult(_printResult);
            }

            // The token is taken before Task.Run, so PrintingThread keeps seeing a cancellation
            // even after CancelPrint has disposed and cleared the field.
            _cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = _cancelSource.Token;
            _changeStatusCallback = changeStatusCallback;

            // After the worker finishes, the source and callback are cleared, so a later
            // CancelPrint finds nothing to cancel.
            return Task.Run(() =>
            {
                PrinterPrintResult printerPrintResult = PrintingThread(param, cancelToken);
                _cancelSource?.Dispose();
                _cancelSource = null;
                _changeStatusCallback = null;
                return printerPrintResult;
            });
        }

        /// <summary>
        /// Cancellation is cooperative: the worker notices it at its next token check or
        /// IsCancellationRequested poll, and PrintingThread then reports Cancel.
        /// </summary>
        public void CancelPrint()
        {
            _cancelSource?.Cancel();
            _cancelSource?.Dispose();
            _cancelSource = null;
        }

        /// <summary>
        /// Pairs printImages[i] with printSettings[i] by index, so printSettings needs at least as
        /// many entries as printImages or indexing throws; the overcoat resource name is chosen
        /// from each page's settings.
        /// </summary>
        public List<CP2ndGPrintPage> CreatePrintPages(List<HistoryImage> printImages, List<PrintAttributes> printSettings)
        {
            var result = new List<CP2ndGPrintPage>();
            for (var i = 0; i < printImages.Count; i++)
            {
                var ocResourceName = OvercoatResource.GetOvercoatBinaryResource(printSettings[i]);
                var printPage = new CP2ndGPrintPage(printImages[i].Path, printImages[i].ImageSize, ocResourceName,
                    printSettings[i].PaperType, printSettings[i].PrintFinishType, printSettings[i].AutoCorrectionOnPrinterSide);
                result.Add(printPage);
            }
            return result;
        }

        /// <summary>
        /// Control path: parameter check, connect loop, spool header, then the page-sending loop.
        /// Every exit from inside the try block, including the early returns, passes through
        /// finally, which closes the image stream and the socket.
        /// </summary>
        private PrinterPrintResult PrintingThread(CP2ndGPrintParams param, CancellationToken cancelToken)
        {
            DebugLog.Start(this);

            // 初期化処理
            _printResult.Init();

            // 実行条件チェック
            if (!CheckParams(param))
            {
                DebugLog.Info(this, "Print Parame Error.");
                // Returns a fresh result rather than _printResult, and no socket has been opened
                // yet, so nothing needs closing.
                return PrinterPrintResult.GeneralError();
            }

            // プリント時のステータス初期化
            InitPrinterStatus();

            try
            {
                cancelToken.ThrowIfCancellationRequested();

                // プリント枚数の取得
                int totalPrintCount = param.PrintPages.Count;
                // Before any socket is opened the status shows page 0 of the total.
                UpdatePrinterStatus(PrinterStatus.StatusType.Connecting, 0, totalPrintCount);

                // プリンターIPアドレス取得
                string ip_address = param.Printer.IpAddress;

                // 必要データの取得
                // Connectlessの取得＆ソケットオープン
                // 接続できる、接続できないに関わらず失敗ならエラー終了する
                // LSDPでIPアドレスが解決されてない場合も含め、失敗時何度かリトライする
                CPNPConnectless connectless = null;
                // -1:ビジー、0:接続した、-4未解決
                int ret = -4;
                // 以前にビジー、プリンター未検出になったか
                bool isPrevBusyError = false;
                int connectlessErrorCount = 0;
                // Repeats until OpenSocket returns 0. The loop ends early on background mode, a
                // 0xF1 printer status, a busy connectless status, too many null replies
                // (exception) or cancellation during the wait.
                while (ret != 0)
                {
                    // バックグラウンドモードの場合ここで終了
                    if (IsBackground)
                    {
                        DebugLog.Info(this, "OpenSocket background end.");
                        _printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                        return _printResult;
                    }

                    // プリンターから最新のConnectlessの取得
                    connectless = _trans.GetConnectlessInfo(ip_address);
                    if (connectless == null)
                    {
                        // Only null replies count toward the limit; any non-null reply resets the
                        // counter below.
                        connectlessErrorCount++;
                        DebugLog.Info(this, $"OpenSocket No Response Connectless Count({connectlessErrorCount}).");
                    }
                    else
                    {
                        // Connectless取得に成功したので、エラーカウンターを初期化しておく
                        connectlessErrorCount = 0;

                        DebugLog.Info(this, "OpenSocket Connectless" + connectless?.ToString());

                        // ReturnableErrorはクリアする
                        _printerStatus.ReturnableError = PrinterStatus.ReturnableErrorType.None;

                        // Connectlessから更新可能なステータスを設定
                        _printerStatus.BatteryLevel = CPNPBatteryToBatteryLevel(connectless.BatteryLevel);
                        _printerStatus.PowerInfo = CPNPPowerInfoToPowerInfoType(connectless.PowerInfo);

                        // Status 0xF1 ends the job at once with the error code from connectless
                        // converted to a not-returnable error.
                        if (connectless.PrinterStatus == 0xF1)
                        {
                            _printResult.Result = PrinterConstants.PrintResultType.NotReturnableErrorEnd;
                            _printResult.NotReturnableError = CPNPErrorToNotReturnableError(connectless.Error);
                            return _printResult;
                        }    
                        // Printer Busy中
                        else if (connectless.PrinterStatus == 2)
                        {
                            _printResult.Result = PrinterConstants.PrintResultType.BusyEnd;
                            return _printResult;
                        }
                        else if (connectless.PrinterStatus != 0xFF)
                        {
                            // ソケットオープン
                            ret = _trans.OpenSocket(ip_address, isPrevBusyError);
                            if (ret == 0)
                            {
                                DebugLog.Info(this, "Connected to printer.");
                                break;
                            }
                            else if (ret == -1)
                            {
                                DebugLog.Info(this, "Printer is busy.");
                                _printerStatus.Status = PrinterStatus.StatusType.Busy;
                                ChangeStatusNotify();
                                isPrevBusyError = true;
                            }
                            else
                            {
                                DebugLog.Info(this, "Printer not found");
                                _printerStatus.Status = PrinterStatus.StatusType.NotFound;
                                ChangeStatusNotify();
                                isPrevBusyError = false;
                            }
                        }
                    }

                    // Connectlessの取得＆ソケットオープンのリトライ回数が一定回数をこえた
                    if (connectlessErrorCount > ConnectlessErrorCount)
                    {
                        // Thrown as PrinterException so the catch below reports Disconnected
                        // rather than GeneralError.
                        throw new PrinterException("OpenSocket Network Error");
                    }

                    // 失敗したのでリトライの間、 0.5秒ほど間隔を開けておく
                    for (int i = 0; i < 5; i++)
                    {
                        // The 0.5 second wait is split into five 100 ms sleeps so that
                        // cancellation is noticed within about 100 ms.
                        cancelToken.ThrowIfCancellationRequested();
                        Thread.Sleep(100);
                    }
                }

                // スプールデータ送信（実際プリントが開始されるのは、プリンター取出通知を受けた後）

                // 再プリント判定（再プリントの場合の設定も行う）
                int startPageIndex = 0;
                // A restart with RestartPageNo 0 or below starts from the first page like a normal
                // print.
                if (param.IsRestart && param.RestartPageNo > 0)
                {
                    // 再プリントの場合
                    // パラメーターとして渡されてきたページ番号は 1 始まりのページ番号。
                    // リストを参照する時は、0 始まりのページ番号にする必要があるので -1 する
                    startPageIndex = param.RestartPageNo - 1;
                    // Pages before the restart page count as already printed. Example:
                    // RestartPageNo 3 gives startPageIndex 2 and PrintedPage 2.
                    _printResult.PrintedPage = param.RestartPageNo - 1;
                }
                // With RestartPageNo 3 and 5 pages, progress starts at page 3 of 5.
                int startPrintPageNo = startPageIndex + 1; // プログレス表示用

                UpdatePrinterStatus(PrinterStatus.StatusType.PrintPrepare, startPrintPageNo, totalPrintCount);

                // Holds only the pages from startPageIndex to the end; with the example above,
                // indices 2 to 4 give three entries.
                var pageDataList = new List<SPOOLPRINTPAGEDATA>();
                // 各イメージデータのサイズ情報と用紙サイズをParamに設定。
                for (int i = startPageIndex; i < totalPrintCount; i++)
                {
                    CP2ndGPrintPage printPage = param.PrintPages[i];

                    // OCの確認
                    var ocType = string.IsNullOrEmpty(printPage.OCResourceName) ? OCDataType.No : OCDataType.Yes;

                    // 仕上げモードの設定
                    CPNPMakedata.PrintFinishType printFinishType = CPNPMakedata.PrintFinishType.GlossyPrint;
                    // Gless maps to GlossyPrint, Pattern to Pattern2 and Frame to Pattern3; any
                    // other value keeps the GlossyPrint default.
                    switch (printPage.PrintFinishType)
                    {
                        case Library.PrintCapabilities.PrintFinishType.Gless:
                            printFinishType = CPNPMakedata.PrintFinishType.GlossyPrint;
                            break;
                        case Library.PrintCapabilities.PrintFinishType.Pattern:
                            printFinishType = CPNPMakedata.PrintFinishType.Pattern2;
                            break;
                        case Library.PrintCapabilities.PrintFinishType.Frame:
                            printFinishType = CPNPMakedata.PrintFinishType.Pattern3;
                            break;
                    }

                    // 用紙サイズの設定
                    // デフォルトはAutoに設定
                    PrintSize printSize = PrintSize.Auto;
                    switch (printPage.PaperType)
                    {
                        case PaperType.Post:
                        case PaperType.PostLargePrintableArea:
                            printSize = PrintSize.PostSizeCP;
                            break;
                        case PaperType.L:
                        case PaperType.LLargePrintableArea:
                            printSize = PrintSize.LSizeCP;
                            break;
                        case PaperType.TwoL:
                            printSize = PrintSize.CardSizeCP;
                            break;
                        // An unknown paper type is only logged, and the page is sent with
                        // PrintSize.Auto.
                        case PaperType.Unknown:
                        default:
                            DebugLog.Info(this, "Invalid Paper Type.");
                            break;
                    }

                    // 自動補正の設定（プリンター側）
                    // デフォルトはOn
                    CPNPMakedata.AutoCorrectionOnPrinterSide autoCorrectionOnPrinterSide = CPNPMakedata.AutoCorrectionOnPrinterSide.On;
                    // Values other than Off or On keep the On default.
                    switch (printPage.AutoCorrectionOnPrinterSide)
                    {
                        case Library.PrintCapabilities.AutoCorrectionOnPrinterSide.Off:
                            autoCorrectionOnPrinterSide = CPNPMakedata.AutoCorrectionOnPrinterSide.Off;
                            break;
                        case Library.PrintCapabilities.AutoCorrectionOnPrinterSide.On:
                            autoCorrectionOnPrinterSide = CPNPMakedata.AutoCorrectionOnPrinterSide.On;
                            break;
                    }

                    // The page's ImageSize goes into the spool entry unchanged; SetupPrintPage
                    // measures the image separately when it opens the file.
                    var printPageData = new SPOOLPRINTPAGEDATA(printPage.ImageSize, printSize, ocType, printFinishType, autoCorrectionOnPrinterSide);
                    pageDataList.Add(printPageData);
                }

                // The printer is told the page list only after WaitStartPrint returns.
                SendStartSpool(pageDataList, cancelToken);

                // connectless is the reply that preceded the successful OpenSocket, and is passed
                // on to each page's image setup.
                SendPrintPages(param.PrintPages, startPageIndex, connectless, cancelToken);
            }
            catch (OperationCanceledException e)
            {
                DebugLog.Error(this, e);
                // Cancellation here comes from a token check in the connect loop, in
                // WaitStartPrint's caller path, or from the rethrow after EndPrint in
                // SendPrintPages.
                System.Threading.Thread.Sleep(100);
                _printResult.Result = PrinterConstants.PrintResultType.Cancel;
            }
            catch (PrinterException e)
            {
                DebugLog.Error(this, e);
                // PrinterException covers the retry limit, a null or 0xF0 status during printing
                // and failed data transfers.
                _printResult.Result = PrinterConstants.PrintResultType.Disconnected;
            }
            catch (Exception ex)
            {
                // This includes a missing image file, which makes File.OpenRead in SetupPrintPage
                // throw.
                DebugLog.Error(this, ex);
                _printResult.Result = PrinterConstants.PrintResultType.GeneralError;
            }
            finally
            {
                // 画像ファイルを閉じる
                _trans.CloseImage();
                // ソケットを閉じる
                _trans.CloseSocket();
            }

            // Returns from inside the try block, such as background or busy ends, skip this log
            // line but still run the finally block.
            DebugLog.End(this);
            return _printResult;
        }

        /// <summary>
        /// Pages are only checked for existence and count; their contents and RestartPageNo are not
        /// validated here.
        /// </summary>
        private bool CheckParams(CP2ndGPrintParams printParams)
        {
            // プリント条件のチェック
            if (printParams == null)
            {
                return false;
            }
            if (printParams.Printer == null)
            {
                return false;
            }
            if (printParams.Printer.IpAddress == null
                || printParams.PrintPages == null
                || printParams.PrintPages.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the page's image file and passes the stream to OpenImageCP together with the
        /// measured size, overcoat resource name and paper size. It returns false for an empty file
        /// or when OpenImageCP fails, and the caller then ends the job as GeneralError.
        /// </summary>
        private bool SetupPrintPage(CP2ndGPrintPage printPage, CPNPConnectless connectless)
        {
            // プリントページのデータ設定
            // 戻り値　false:失敗、　true:成功
            bool result = false;

            // プリント画像のサイズを取得
            Xamarin.Forms.Size imageSize = _renderer.GetImageSize(printPage.ImageFilePath);

            // プリント写真のオープン
            using (System.IO.FileStream pngFs = System.IO.File.OpenRead(printPage.ImageFilePath))
            {
                if (pngFs.Length > 0)
                {
                    // 用紙タイプの取得
                    PrintSize printSize = PrintSize.Auto;
                    // Same paper-type mapping as in PrintingThread, with Auto kept for any other
                    // type.
                    switch (printPage.PaperType)
                    {
                        case PaperType.Post:
                        case PaperType.PostLargePrintableArea:
                            printSize = PrintSize.PostSizeCP;
                            break;
                        case PaperType.L:
                        case PaperType.LLargePrintableArea:
                            printSize = PrintSize.LSizeCP;
                            break;
                        case PaperType.TwoL:
                            printSize = PrintSize.CardSizeCP;
                            break;
                        default:
                            break;
                    }

                    // 画像データを転送するコネクション先の接続を確立
                    if (_trans.OpenImageCP(pngFs, (int)imageSize.Width, (int)imageSize.Height,
                        connectless, printPage.OCResourceName, printSize))
                    {
                        // 画像転送コネクションを確立しました
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Waits for the printer via WaitStartPrint before sending the spool start with the page
        /// list, so SendStartSpool on _trans is never sent earlier.
        /// </summary>
        private void SendStartSpool(List<CPNPMakedata.SPOOLPRINTPAGEDATA> pageDataList, CancellationToken cancelToken)
        {
            // プリンターの取出を待つ
            WaitStartPrint(_trans, cancelToken);
            // プリントスタート
            _trans.SendStartSpool(pageDataList);
        }

        // プリントページを送信する関数
        private void SendPrintPages(List<CP2ndGPrintPage> printPages, int startPageIndex, CPNPConnectless connectless, CancellationToken cancelToken)
        {
            // Sets the wait between polls that carry no request; reset after each request is seen.
            PollingTime pollingTime = new PollingTime();

            // 前回とDataRequest, DataRequestRetry, ExtraDataRequest, ExtraDataRequest2が同じなら次のプリント画像を送らないようにするための情報
            long prevDataRequestRetry = 0xFFFFFFFF;
            // Starting at 0xFFFFFFFF makes the first request normally count as a change, since
            // real status values are compared against these.
            long prevExtraDataRequest = 0xFFFFFFFF;
            long prevExtraDataRequest2 = 0xFFFFFFFF;
            long prevDataRequest = 0xFFFFFFFF;

            // 今データ送信している画像インデックス
            int sendingPageIndex = -1;

            // isSending picks SendingPrintData or Prepare as the idle progress stage; it becomes
            // false once ExecuteSpoolPrint is sent.
            bool isSending = true;
            // Set whenever CancelPrint is sent, so that the EndPrint request can turn into an
            // OperationCanceledException.
            bool isCanceled = false; // キャンセル指示を出したことがあるかのフラグ

            pollingTime.Reset();

            // BackgroundまたはErrorまたはプリント完了(ExecuteSpoolPrint送付)まで繰り返したら終了
            while (true)
            {
                // プリンターの状態を取得する
                CPNPConnected status = _trans.GetStatus();
                // A null status means the connection is gone, and the job is reported as
                // Disconnected.
                if (status == null)
                {
                    throw new PrinterException("Print Page Loop Disconnect");
                }

                DebugLog.Info(this, status.ToString());

                // No reply yet, so poll again after 100 ms without touching any state.
                if (!status.IsReceived)
                {
                    Thread.Sleep(100);
                    continue;
                }

                // Device status 0xF0 is treated as a disconnect.
                if (status.DeviceStatus == 0xf0)
                {
                    throw new PrinterException("Print Page Loop Wait Disconnect.");
                }                

                // ステータス更新
                UpdatePrinterStatus(status);

                // UpdatePrinterStatus has set _printerStatus.Status from this reply, and the
                // checks below depend on that value.
                if (_printerStatus.Status == PrinterStatus.StatusType.NotReturnableError)
                {
                    _printResult.Result = PrinterConstants.PrintResultType.NotReturnableErrorEnd;
                    _printResult.NotReturnableError = CPNPErrorToNotReturnableError(status.Error);
                    break;
                }
                else if ((_printerStatus.Status != PrinterStatus.StatusType.Printing)
                    && (_printerStatus.Status != PrinterStatus.StatusType.HeatWaiting))
                {
                    // プリント中のステータス取得に失敗
                    if (IsBackground)
                    {
                        // バックグラウンドになったらプリンターへの送信をやめる
                        DebugLog.Info(this, "Background error end.");
                        _printResult.Result = PrinterConstants.PrintResultType.BackgroundErrorEnd;
                        break;
                    }
                    else
                    {
                        // While the printer is neither printing nor heat-waiting, a pending
                        // cancellation sends CancelPrint on every pass through this branch.
                        var cancelled = cancelToken.IsCancellationRequested;
                        if (cancelled)
                        {
                            DebugLog.Info(this, "Send CancelPrint");
                            _trans.SendCancelPrint();
                            isCanceled = true;
                        }
                    }

                    // Nothing is sent in this state; the loop waits 500 ms and polls again.
                    Thread.Sleep(500);
                    continue;
                }

                // 進捗更新
                UpdateCurrProgress(status, startPageIndex, sendingPageIndex, isSending);

                // 各値の取得タイミングが合わないと、データを送信せずにポールするということが起こるので、
                // DataRequestの確認をして一定時間作ることにする

                // プリント処理
                bool isUpdated = status.IsPrintDataRequest()
                        || status.IsOCDataRequest()
                        || (status.DataRequest == 0x70000)
                        || (status.DataRequest == 0x30000)
                        || (status.DataRequest == 0x10000)
                        || (status.DataRequest == 0x40000);
                // Only print data, overcoat data and the four DataRequest codes handled below
                // cause any action; every other reply just waits for the polling interval.
                if (!isUpdated)
                {
                    // 待って次のポールへ
                    Thread.Sleep(pollingTime.GetMilliseconds());
                    continue;
                }
                // Once a request is seen, the polling interval starts over from its initial value.
                pollingTime.Reset();

                // 前回のステータスから変化があるのかをチェック
                if ((status.DataRequest != prevDataRequest) || (status.DataRequestRetry != prevDataRequestRetry) ||
                    (status.ExtraDataRequest != prevExtraDataRequest) || (status.ExtraDataRequest2 != prevExtraDataRequest2))
                {
                    // 前回送信したProtocolと内容が違うので更新する
                    prevDataRequest = status.DataRequest;
                    // All four request values are stored, so a request is answered once and
                    // repeats of the same reply go to the "no changed" branch.
                    prevDataRequestRetry = status.DataRequestRetry;
                    prevExtraDataRequest = status.ExtraDataRequest;
                    prevExtraDataRequest2 = status.ExtraDataRequest2;
                }
                // 前回とDataRequest, DataRequestRetry, ExtraDataRequest, ExtraDataRequest2が全部同じだったら送らない.
                else
                {
                    // 前回と同じ内容なので、次のポールまで待機します
                    DebugLog.Info(this, "no changed");
                    // A short 10 ms wait, because the printer may not yet have acted on the data
                    // just sent.
                    System.Threading.Thread.Sleep(10);
                    continue;
                }

                // バックグラウンドに変更があった場合は、この時点でのプリント枚数
                if (_printResult.Result != PrinterConstants.PrintResultType.BackgroundErrorEnd)
                {
                    // SpooledNum counts pages within this run, so it is offset by startPageIndex.
                    // Example: start 2 and 1 spooled gives PrintedPage 3.
                    _printResult.PrintedPage = startPageIndex + status.SpooledNum;
                }


                //----Check SendData----
                if (status.IsPrintDataRequest())
                {
                    // The low byte of DataRequest is compared with the relative page index; on a
                    // mismatch the current image is closed and the index moves on by one. It
                    // starts at -1, so the first request sets up page startPageIndex.
                    DebugLog.Info(this, "Request JPG Data");

                    //ステータスから、送信要求イメージが前回と違うか？（前回と違うイメージを送りたい時だけStreamを閉じるため）
                    if (sendingPageIndex != (status.DataRequest & 0xFF))
                    {
                        //認識したら、まずFileStreamをCloseする
                        _trans.CloseImage();

                        // バックグラウンドの場合はここで終了
                        if (IsBackground)
                        {
                            // Background mode stops before the next page is set up; the previous
                            // image is already closed.
                            if (_printResult.Result == PrinterConstants.PrintResultType.BackgroundErrorEnd)
                            {
                                // BackgroundErrorEndから来た場合は、
                                // BackgroundErrorEndのまま終了します
                                break;
                            }
                            else
                            {
                                // そうでない場合はBackgroundEndを設定して終了します
                                _printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                                return;
                            }
                        }

                        // 次の画像データへ
                        sendingPageIndex++;
                        // A new page's data is being sent, so progress goes back to
                        // SendingPrintData.
                        isSending = true;
                        UpdateCurrProgress(status, startPageIndex, sendingPageIndex, isSending);

                        //次のイメージセットアップ
                        if (!SetupPrintPage(printPages[startPageIndex + sendingPageIndex], connectless))
                        {
                            //次のイメージセットアップに失敗しました
                            _printResult.Result = PrinterConstants.PrintResultType.GeneralError;
                            // A page that cannot be set up ends the job as GeneralError without
                            // sending CancelPrint.
                            return;
                        }
                    }

                    // バックグラウンドの場合はここで終了
                    if (IsBackground)
                    {
                        // Background during an ongoing transfer ends as BackgroundErrorEnd, unlike
                        // the BackgroundEnd used between pages.
                        _printResult.Result = PrinterConstants.PrintResultType.BackgroundErrorEnd;
                        return;
                    }

                    //データ送信処理関数を呼ぶ
                    if (!_trans.SendTransferCP(status))
                    {
                        // A failed transfer ends as Disconnected; the image and socket are closed
                        // in PrintingThread's finally block.
                        throw new PrinterException("SendTransfer Disconnect");
                    }

                    // データをすべて送ったら、ここでキャンセルリクエストをチェック
                    var cancelled = cancelToken.IsCancellationRequested;
                    // Cancellation is checked only after a data block has been sent, so the
                    // printer receives CancelPrint between blocks.
                    if (cancelled)
                    {
                        DebugLog.Info(this, "Send CancelPrint");
                        _trans.SendCancelPrint();
                        isCanceled = true;
                    }
                }
                //----Check OC SendData----
                else if (status.IsOCDataRequest())
                {
                    // Overcoat data comes from the resource opened with the page in OpenImageCP.
                    DebugLog.Info(this, "Request OC Data");
                    // バックグラウンドの場合はここで終了
                    if (IsBackground)
                    {
                        _printResult.Result = PrinterConstants.PrintResultType.BackgroundErrorEnd;
                        return;
                    }

                    //--OCデータ送信処理関数を呼ぶ--
                    if (!_trans.SendTransferOcDataCP(status))
                    {
                        // Handled the same way as a failed image transfer.
                        throw new PrinterException("SendTransferOcData Disconnect");
                    }

                    var cancelled = cancelToken.IsCancellationRequested;
                    if (cancelled)
                    {
                        DebugLog.Info(this, "Send CancelPrint");
                        _trans.SendCancelPrint();
                        isCanceled = true;
                    }
                }
                //----Others Check----
                else
                {
                    // バックグラウンドの場合はここで終了
                    if (IsBackground)
                    {
                        if (_printResult.Result == PrinterConstants.PrintResultType.BackgroundErrorEnd)
                        {
                            // BackgroundErrorEndから来た場合は、
                            // BackgroundErrorEndのまま終了します
                            break;
                        }
                        else
                        {
                            // そうでない場合はBackgroundEndを設定して終了します
                            _printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                            return;
                        }
                    }
                    else if (status.DataRequest == 0x70000)
                    {
                        // Log text names 0x70000 as the ExecuteSpoolPrint request.
                        DebugLog.Info(this, "Request ExecuteSpoolPrint");
                        // When the page in flight is the last one and nothing is cancelled, the
                        // loop ends without replying. Example: 5 pages, start 2 and
                        // sendingPageIndex 2 gives 5 <= 5.
                        if ((printPages.Count <= startPageIndex + sendingPageIndex + 1)
                            && !cancelToken.IsCancellationRequested)
                        {
                            break;
                        }
                        // The image is closed after replying, and progress switches from sending
                        // to preparing.
                        _trans.SendExecuteSpoolPrint();
                        _trans.CloseImage();
                        isSending = false;
                        // ExcuteSpoolPrintの返送後キャンセル要求要求が来ていたらCancelPrintを返す
                        var cancelled = cancelToken.IsCancellationRequested;
                        if (cancelled)
                        {
                            DebugLog.Info(this, "Send CancelPrint");
                            _trans.SendCancelPrint();
                            isCanceled = true;
                        }
                    }
                    else if (status.DataRequest == 0x30000)
                    {
                        // Log text names 0x30000 as the EndPrint request.
                        DebugLog.Info(this, "Request EndPrint");
                        _trans.SendEndPrint();
                        // SendEndPrint後、キャンセル指示を出していたら例外を投げてCancelの処理に飛ばす
                        if (isCanceled)
                        {
                            DebugLog.Info(this, "Print Roop End.(cancel)");
                            // The token is already cancelled when isCanceled is set, so this
                            // throws and PrintingThread reports Cancel once EndPrint has been
                            // acknowledged.
                            cancelToken.ThrowIfCancellationRequested();
                        }
                    }
                    else if (status.DataRequest == 0x10000)
                    {
                        DebugLog.Info(this, "Request StartPrint");
                        // A StartPrint request before any page has been sent is skipped; once a
                        // page has been sent, it ends the loop.
                        if (sendingPageIndex < 0)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (status.DataRequest == 0x40000)
                    {
                        // Log text names 0x40000 as the CancelPrint request; the reply is
                        // CancelPrint, but isCanceled is not set.
                        DebugLog.Info(this, "Request CancelPrint");
                        _trans.SendCancelPrint();
                    }
                }
            }
        }

        /// <summary>
        /// Maps the device status to a progress stage, derives the sending and printing page
        /// numbers across the whole job, marks Finish when every page is accounted for, and
        /// notifies the callback.
        /// </summary>
        private void UpdateCurrProgress(CPNPConnected connected, int startPageIndex, int sendingPageIndex, bool isSendingData)
        {
            // 現在の進捗情報を計算して、ステータスを更新して通知する
            if (sendingPageIndex < 0)
            {
                // Before the first page is set up, the index is -1 and is treated as 0 for
                // display.
                sendingPageIndex = 0;
            }

            // Progress Yellow->Magenta->Cyan->OC, SendingData→None の順に進む
            PrinterStatus.PrintingProgressType progress;
            // Any device status not listed falls back to SendingPrintData or Prepare, according to
            // isSendingData.
            switch (connected.DeviceStatus)
            {
                case 0xff03:
                    progress = PrinterStatus.PrintingProgressType.Yellow;
                    break;
                case 0xff05:
                    progress = PrinterStatus.PrintingProgressType.Magenta;
                    break;
                case 0xff07:
                    progress = PrinterStatus.PrintingProgressType.Cyan;
                    break;
                case 0xff09:
                    progress = PrinterStatus.PrintingProgressType.Overcoat;
                    break;
                case 0xff02:
                case 0xff04:
                case 0xff06:
                case 0xff08:
                case 0xff0b:
                    progress = PrinterStatus.PrintingProgressType.None;
                    break;
                default:
                    if (isSendingData)
                    {
                        progress = PrinterStatus.PrintingProgressType.SendingPrintData;
                    }
                    else
                    {
                        progress = PrinterStatus.PrintingProgressType.Prepare;
                    }
                    break;
            }

            // Capped at the total page count. Example: start 2, sending 0 and total 5 gives page
            // 3.
            _printerStatus.SendingDataPageNum = Math.Min((sendingPageIndex + startPageIndex + 1), _printerStatus.TotalPageNum);
            // Example: start 2, PrintedNum 1 and total 5 gives page 4; the cap keeps it at 5 once
            // every page is printed.
            _printerStatus.PrintingPageNum = Math.Min((connected.PrintedNum + startPageIndex + 1), _printerStatus.TotalPageNum);

            // Example: total 5 and start 2 with 2 printed and 1 spooled gives 5 and sets Finish.
            if (_printerStatus.TotalPageNum == (connected.PrintedNum + connected.SpooledNum + startPageIndex))
            {
                DebugLog.Info(this, "Progress : -> Status Finish.");
                _printerStatus.Status = PrinterStatus.StatusType.Finish;
            }

            // Stages mapped to None are not sent to the callback unless the job has just finished.
            if ((progress != PrinterStatus.PrintingProgressType.None) || (_printerStatus.Status == PrinterStatus.StatusType.Finish))
            {
                _printerStatus.Progress = progress;
                ChangeStatusNotify();
            }
        }
    }
}
