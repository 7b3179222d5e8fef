/*
 * Prints a job on a QX10 printer over the CPNP transport, one page at a time, and reports progress
 * through the status callback. PrintAsync runs PrintingThread on a worker task and returns the
 * result object that this instance shares across calls. PrintingThread polls the printer's
 * connectless status until a socket opens. It then renders and sends each page: SetupPrintPage
 * rotates the image and loads it, and SendPrintPage answers the printer's data requests until it
 * asks for END PRINT. CancelPrint cancels the token created in PrintAsync, and every path through
 * the try block closes the image and the socket.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Constants;
using FENLEDEX.Library;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Printer.PrinterProtocol.CPNP;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Overcoat;
using Xamarin.Forms;

namespace FENLEDEX.Models.Printer.PrinterSpec.QX10
{
    /// <summary>
    /// QX10印刷用クラス
    /// </summary>
    public class QX10Print : BasePrintSendOperation
    {
        #region Properties & Fields

        /// <summary>
        /// Connectlessの無応答が発生した際のリトライ回数
        /// </summary>
        private int ConnectlessErrorCount = 3;

        /// <summary>
        /// プリンタとの通信用
        /// </summary>
        CPNPTrans _trans = new CPNPTrans();

        /// <summary>
        /// 印刷描画
        /// </summary>
        PrinterPrintImageRenderer _renderer = new PrinterPrintImageRenderer();

        /// <summary>
        /// 印刷結果
        /// </summary>
        PrinterPrintResult _printResult = new PrinterPrintResult();

        #endregion

        #region Print

        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="param">印刷用データ</param>
        /// <param name="changeStatusCallback">ステータス通知コールバック</param>
        /// <param name="prepareCancelSource">疑似データ作成中のキャンセル</param>
        public Task<PrinterPrintResult> PrintAsync(QX10PrintParams param, Action<PrinterStatus> changeStatusCallback, 
                                                                           CancellationTokenSource prepareCancelSource)
        {
            // A cancel raised while the job was being prepared ends the call at once with a
            // completed Cancel result, without touching the printer or the worker task.
            if (prepareCancelSource.IsCancellationRequested)
            {
                // _printResult is shared across calls, so it is reset before the Cancel result is
                // written into it.
                this._printResult.Init();
                this._printResult.Result = PrinterConstants.PrintResultType.Cancel;

                return Task.FromResult<PrinterPrintResult>(this._printResult);
            }
            // Each print gets a new source, and CancelPrint cancels it; the token is copied out
            // here so the worker keeps a usable token after CancelPrint sets the field to null.
            this._cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = this._cancelSource.Token;

            this._changeStatusCallback = changeStatusCallback;

            // The whole job runs on a pool thread because the printing loop blocks with
            // Thread.Sleep and synchronous socket calls.
            return Task.Run(() =>
            {
                    PrinterPrintResult result = this.PrintingThread(param, cancelToken);

                    // Clearing the source and callback once the job ends keeps a late CancelPrint
                    // or status change from touching a finished job.
                    this._cancelSource?.Dispose();
                    this._cancelSource = null;
                    this._changeStatusCallback = null;

                    return result;
            });
        }

        #endregion

        #region Return Error

        /// <summary>
        /// 復帰可能ステータス中の処理を再開する
        /// </summary>
        public async Task ReturnableErrorResumePrintAsync()
        {
            await Task.Run(() =>
            {
                // The resume command goes out on a pool thread so the caller does not block on the
                // socket send.
                _trans?.SendResumePrint();
            });
        }

        #endregion

        #region Cancel

        /// <summary>
        /// 印刷をキャンセルする
        /// </summary>
        public void CancelPrint()
        {
            // Cancel only sets the token; the worker sees it at its next
            // ThrowIfCancellationRequested and ends with a Cancel result.
            this._cancelSource?.Cancel();
            this._cancelSource?.Dispose();
            this._cancelSource = null;
        }

        #endregion

        #region QX10 Print Page

        /// <summary>
        /// QX用印刷データを作成する
        /// </summary>
        /// <returns>QXの印刷データ</returns>
        /// <param name="printImages">印刷イメージ</param>
        /// <param name="printSettings">印刷設定</param>
        public List<QX10PrintPage> CreatePrintPages(List<HistoryImage> printImages, List<PrintAttributes> printSettings)
        {
            List<QX10PrintPage> printPages = new List<QX10PrintPage>();

            // Images and settings are paired by index, so printSettings needs at least as many
            // entries as printImages; an empty image list yields an empty page list.
            for (int i = 0; i < printImages.Count; i++)
            {
                TabPositionType tabPosition;
                switch (printSettings[i].PaperType)
                {
                    case PaperType.BottomTabPaper:
                        tabPosition = TabPositionType.Bottom;
                        break;
                    case PaperType.TopTabPaper:
                        tabPosition = TabPositionType.Top;
                        break;
                    case PaperType.LeftTabPaper:
                        tabPosition = TabPositionType.Left;
                        break;
                    case PaperType.RightTabPaper:
                        tabPosition = TabPositionType.Right;
                        break;
                    default:
                        // A paper type without a tab discards all pages built so far and returns
                        // null for the whole job.
                        return null;
                }

                // The overcoat resource name is resolved per page from that page's own settings.
                string ocResource = OvercoatResource.GetOvercoatBinaryResource(printSettings[i]);
                QX10PrintPage page = new QX10PrintPage(printImages[i].Path, ocResource, tabPosition);
                printPages.Add(page);
            }

            return printPages;
        }

        #endregion

        #region Printing Thread

        /// <summary>
        /// Task印刷スレッド
        /// </summary>
        /// <returns>印刷結果</returns>
        /// <param name="param">印刷用データ</param>
        /// <param name="cancelToken">印刷キャンセル検知用トークン</param>
        private PrinterPrintResult PrintingThread(QX10PrintParams param, CancellationToken cancelToken)
        {
            DebugLog.Start(this);

            // Reset first so the result of a previous job does not leak into this one.
            this._printResult.Init();

            // ① 印刷データ不正チェック
            if (!this.CheckParams(param))
            {
                DebugLog.Info(this, "Print Parame Error.");
                // This check fails before the try block, so it returns a new GeneralError object
                // and the finally block that closes the socket does not run.
                return PrinterPrintResult.GeneralError();
            }

            // ② プリンタステータス初期化
            this.InitPrinterStatus();

            try
            {
                // A cancel that arrives between PrintAsync and this point is caught as
                // OperationCanceledException and becomes a Cancel result.
                cancelToken.ThrowIfCancellationRequested();

                // ③ 印刷要求枚数
                int printRequestCount = param.PrintPages.Count;
                // The status starts as Connecting with 0 printed out of the total number of
                // requested pages.
                this.UpdatePrinterStatus(PrinterStatus.StatusType.Connecting, 0, printRequestCount);

                // ④ コネクション確立
                string ipAddress = param.Printer.IpAddress;
                CPNPConnectless connectless = null;

                int connectlessErrorCount = 0;
                // Any non-zero start value makes the loop run at least once; only a return of 0
                // from OpenSocket leaves the loop normally.
                int openSocketErrorRet = -4;
                bool isBusy = false;

                // Each pass reads the printer state over connectless and then either ends the job,
                // waits, or tries to open the socket. The loop can also exit through break, return
                // or an exception.
                while (openSocketErrorRet != 0)
                {
                    // Going to the background stops the connection attempts with a BackgroundEnd
                    // result.
                    if (this.IsBackground)
                    {
                        DebugLog.Info(this, "OpenSocket background end.");
                        this._printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                        break;
                    }

                    // コネクション確立前のプリンタ状態確認
                    // ネットワーク設定用のWi-Fi接続解除等を考慮して、プリンタ側でエラーでも有効なデータを返却する
                    connectless = this._trans.GetConnectlessInfo(ipAddress);

                    // A missing reply only adds to the counter; the connection is not tried on
                    // this pass.
                    if (connectless == null)
                    {
                        // ネットワーク設定確認不可
                        // connectless(UDP1814)は、無応答に備えて一定以下はリトライする
                        connectlessErrorCount++;
                        DebugLog.Info(this, $"OpenSocket No Response Connectless Count({connectlessErrorCount}).");
                    }
                    else
                    {
                        // ネットワーク設定確認可
                        connectlessErrorCount = 0;

                        DebugLog.Info(this, $"OpenSocket Connectless{connectless}");

                        // 確認完了
                        this._printerStatus.ReturnableError = PrinterStatus.ReturnableErrorType.None;
                        // Any reply clears the stored returnable error and refreshes the battery
                        // level before the printer state is examined.
                        this._printerStatus.BatteryLevel = CPNPBatteryToBatteryLevel(connectless.BatteryLevel);

                        // The code treats status 0xF1 as an unrecoverable error: error 0x4FF03
                        // gives LowBatteryEnd, and any other error is mapped to a
                        // NotReturnableError.
                        if (connectless.PrinterStatus == 0xF1)
                        {
                            // 結果：復帰不可エラー(低バッテリー含む)
                            if (connectless.Error == 0x4FF03)
                            {
                                this._printResult.Result = PrinterConstants.PrintResultType.LowBatteryEnd;
                            }
                            else
                            {
                                this._printResult.Result = PrinterConstants.PrintResultType.NotReturnableErrorEnd;
                                this._printResult.NotReturnableError = CPNPErrorToNotReturnableError(connectless.Error);
                            }

                            // Returning here still runs the finally block, which closes the image
                            // and the socket.
                            return this._printResult;
                        }
                        else if (connectless.PrinterStatus == 0xFF)
                        {
                            // 試験中は復帰エラー(カバー閉じエラー)
                            // 印刷は電源ボタンを押下しないとエラーが解消されないため同様に通知する
                            if (connectless.Error == 0x010A)
                            {
                                // Connectでのカバー閉じエラーはビジーになるため代替する
                                this._printerStatus.Status = PrinterStatus.StatusType.ReturnableError;
                                // While the status is 0xFF, no socket is opened; only the two
                                // listed errors are reported, and the loop polls again after the
                                // wait until the printer leaves this state.
                                this._printerStatus.ReturnableError = CPNPErrorToReturnableError(connectless.Error);
                                this.ChangeStatusNotify();
                            }
                            else if (connectless.Error == 0x1010B)
                            {
                                // 用紙抜けエラー(印刷でのみ発生)
                                // 用紙抜けエラーは復帰可能と不可能で利用用途が異なるので対応が必要
                                this._printerStatus.Status = PrinterStatus.StatusType.ReturnableError;
                                this._printerStatus.ReturnableError = CPNPErrorToReturnableError(connectless.Error);
                                this.ChangeStatusNotify();
                            }
                        }
                        else if (connectless.PrinterStatus == 0x02)
                        {
                            // 結果：ビジーエラー
                            this._printResult.Result = PrinterConstants.PrintResultType.BusyEnd;
                            // A busy connectless status ends the job at once, unlike a busy reply
                            // from OpenSocket below, which is retried.
                            return this._printResult;
                        }
                        else
                        {
                            // printer status:待機中
                            // ⑤ プリンタへ接続する
                            openSocketErrorRet = this._trans.OpenSocket(ipAddress, isBusy);

                            // ネットワーク設定用のWi-Fi接続解除等のため、コネクションはリトライしない
                            if (openSocketErrorRet == 0)
                            {
                                // ソケットオープン成功
                                DebugLog.Info(this, "Connected to printer.");
                                // A successful open leaves the loop without the 500 ms wait.
                                break;
                            }
                            else if (openSocketErrorRet == -1)
                            {
                                DebugLog.Info(this, "Printer is busy.");

                                // ソケットオープン失敗(Busy)
                                this._printerStatus.Status = PrinterStatus.StatusType.Busy;
                                this.ChangeStatusNotify();
                                // isBusy is passed to the next OpenSocket call so that the next
                                // attempt knows the previous one failed as busy.
                                isBusy = true;
                            }
                            else
                            {
                                DebugLog.Info(this, "Printer not found");

                                // ソケットオープン失敗(Connection Error)
                                this._printerStatus.Status = PrinterStatus.StatusType.NotFound;
                                this.ChangeStatusNotify();
                                // A connection failure other than busy is reported as NotFound and
                                // retried on the next pass.
                                isBusy = false;
                            }
                        }
                    }

                    // connectlessとopenSocketでリトライ回数カウントがことなるので注意
                    if (connectlessErrorCount > this.ConnectlessErrorCount)
                    {
                        // The check is strictly greater than, so with a limit of 3 the fourth
                        // missed reply in a row throws and the job ends as Disconnected. Any reply
                        // resets the counter.
                        throw new PrinterException("OpenSocket Network Error");
                    }

                    // The wait is 5 × 100 ms = 500 ms, split so that a cancel is noticed within
                    // about 100 ms.
                    for (int i = 0; i < 5; i++)
                    {
                        cancelToken.ThrowIfCancellationRequested();

                        Thread.Sleep(100);
                    }
                }

                // ⑥ 枚数分印刷する
                int startPage = 0;

                // 中断再印刷の場合、OPEN時の再送を除いた送信データを送る、
                if (param.IsRestart && param.RestartPageNo > 0)
                {
                    // RestartPageNo is 1-based: for example, RestartPageNo 3 gives startPage index
                    // 2, and PrintedPage starts at 2 because pages 1 and 2 count as done.
                    startPage = param.RestartPageNo - 1;

                    this._printResult.PrintedPage = param.RestartPageNo - 1;
                }

                // page is a zero-based index into PrintPages, while currPage is the 1-based number
                // used for status and PrintedPage.
                for (int page = startPage; page < printRequestCount; page++)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    // 現在の印刷ページ
                    int currPage = page + 1;

                    // The background check runs before each page, so a page that is already being
                    // sent finishes before the job stops.
                    if (this.IsBackground)
                    {
                        // 印刷汎用バックグラウンド終了
                        this._printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                        break;
                    }

                    // The status is set to PrintPrepare before rendering, so the rendering log
                    // does not show the page as printing.
                    QX10PrintPage printPage = param.PrintPages[page];

                    // 次の印刷ページを描画(描画ログで印刷中になってしまうので印刷準備に変更する)
                    this.UpdatePrinterStatus(PrinterStatus.StatusType.PrintPrepare, currPage, printRequestCount);

                    // 印刷ページ設定および送信
                    if (this.SetupPrintPage(printPage, connectless, cancelToken))
                    {
                        // 印刷ページセッティング終了
                        // 用紙1ページ送信
                        this.SendPrintPage(cancelToken);

                        // 送信イメージクリア
                        this._trans.CloseImage();

                        // バックグラウンド時は未印刷ページ数は0から
                        if (this._printResult.Result != PrinterConstants.PrintResultType.BackgroundErrorEnd)
                        {
                            // 印刷ページ終了したので終了した印刷ページを記録
                            this._printResult.PrintedPage = currPage;
                        }

                        // ユーザキャンセル
                        if (this._printResult.Result != PrinterConstants.PrintResultType.Continue)
                        {
                            // Any result other than Continue stops the job: an error, low battery,
                            // or background end set by SendPrintPage.
                            break;
                        }
                    }
                    else
                    {
                        // 印刷ページ設定に失敗
                        // 印刷中断
                        this._printResult.Result = PrinterConstants.PrintResultType.GeneralError;
                        // A page that fails to render or load ends the job as GeneralError without
                        // sending any later page.
                        break;
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // キャンセル
                DebugLog.Error(this, ex);
                // A cancel from any ThrowIfCancellationRequested, here or in the helpers, ends up
                // here.
                this._printResult.Result = PrinterConstants.PrintResultType.Cancel;
            }
            catch (PrinterException ex)
            {
                DebugLog.Error(this, ex);
                // PrinterException marks a lost connection: the connectless retry limit, a missing
                // status, the printer waiting to reconnect, or a failed transfer.
                this._printResult.Result = PrinterConstants.PrintResultType.Disconnected;
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                // Any other failure, including one from rendering, is reported as GeneralError.
                this._printResult.Result = PrinterConstants.PrintResultType.GeneralError;
            }
            finally
            {
                // イメージ送信用メモリを開放する
                this._trans.CloseImage();

                // ソケットを開放する
                this._trans.CloseSocket();
            }

            // The same shared _printResult instance is returned, so a later PrintAsync call on
            // this object resets it.
            DebugLog.End(this);
            return this._printResult;
        }

        #endregion

        #region Check

        /// <summary>
        /// 印刷パラメータをチェックする
        /// </summary>
        /// <returns><c>true</c>, エラーなし, <c>false</c> エラー</returns>
        /// <param name="printParams">印刷パラメータ</param>
        private bool CheckParams(QX10PrintParams printParams)
        {
            // Null parameters, a null printer or IP address, or an empty page list all count as
            // invalid.
            if (printParams == null)
            {
                return false;
            }

            if (printParams.Printer == null)
            {
                return false;
            }

            if (printParams.Printer.IpAddress == null || 
                printParams.PrintPages == null || 
                printParams.PrintPages.Count == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Send JPG

        /// <summary>
        /// 印刷ページを設定する
        /// </summary>
        /// <returns><c>true</c>, 成功, <c>false</c> 失敗</returns>
        /// <param name="printPage">印刷ページ（データ）</param>
        /// <param name="connectless">Connectlessのプリンタ情報</param>
        /// <param name="cancelToken">印刷キャンセル検知用トークン</param>
        private bool SetupPrintPage(QX10PrintPage printPage, CPNPConnectless connectless, CancellationToken cancelToken)
        {
            bool ret = false;
            // The width and height passed to OpenImageQX come from the file at ImageFilePath,
            // measured here before rotation.
            Size size = this._renderer.GetImageSize(printPage.ImageFilePath);

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                PrinterPrintImageRenderer.Angle angle = PrinterPrintImageRenderer.Angle.Rotate0;

                // The tab position picks the rotation: Bottom stays at 0°, Top is turned 180°,
                // Left 270° and Right 90°.
                switch (printPage.TabPosition)
                {
                    case TabPositionType.Bottom: // 回転しない
                        break;
                    case TabPositionType.Top: // 180度回転
                        angle = PrinterPrintImageRenderer.Angle.Rotate180;
                        break;
                    case TabPositionType.Left: // 270度回転
                        angle = PrinterPrintImageRenderer.Angle.Rotate270;
                        break;
                    case TabPositionType.Right: // 90度回転
                        angle = PrinterPrintImageRenderer.Angle.Rotate90;
                        break;
                }

                // RotateImage writes into ms; an empty stream afterwards counts as a failure, and
                // OpenImageQX is not called.
                this._renderer.RotateImage(ms, printPage.ImageFilePath, angle, cancelToken);

                // OpenImageQX is called only on a non-empty stream, and it gets the connectless
                // info and the overcoat resource name for this page.
                if (ms.Length > 0 &&
                    this._trans.OpenImageQX(ms, (int)size.Width, (int)size.Height, connectless, printPage.OCResourceName)
                )
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// 印刷ページを送付する
        /// </summary>
        /// <param name="cancelToken">印刷キャンセル検知用トークン</param>
        private void SendPrintPage(CancellationToken cancelToken)
        {
            // PollingTime sets the wait between status polls when the printer is not asking for
            // data.
            PollingTime pollingTime = new PollingTime();
            // These three counters hold the last request that was answered. A status that repeats
            // them is treated as already served, so the same block is not sent twice.
            long dataRequestRetry = 0;
            long extraDataRequest = 0;
            long extraDataRequest2 = 0;

            // WaitStartPrint has to finish before SendStartPrint, and both come before the polling
            // loop.
            this.WaitStartPrint(this._trans, cancelToken);

            // 印刷開始
            this._trans.SendStartPrint();

            pollingTime.Reset();

            while (true)
            {
                // ポーリング間隔調整用
                // DoStatusポーリングに基づくデータ送信
                CPNPConnected cpnpStatus = this._trans.GetStatus();

                
                // A null status means the connection was lost; the PrinterException turns the job
                // result into Disconnected.
                if (cpnpStatus == null)
                {
                    // 通信切断
                    throw new PrinterException("Print Page Loop Disconnect");
                }

                DebugLog.Info(this, cpnpStatus.ToString());

                // No status has arrived yet, so the loop checks again after 100 ms.
                if (!cpnpStatus.IsReceived)
                {
                    // 未受信の場合は継続する
                    Thread.Sleep(100);
                    continue;
                }

                // Data request 0x030000 is the printer moving to END PRINT; breaking out leads to
                // SendEndPrint.
                if (cpnpStatus.DataRequest == 0x030000)
                {
                    // END PRINTに遷移しているのでループを抜ける
                    DebugLog.Info(this, "Request End Print");
                    break;
                }

                // 切断時プリンタは再接続待ちになりConnectの検知は接続用ポートではできないので、理由を設ける
                if (cpnpStatus.DeviceStatus == 0xF0)
                {
                    // 再接続待ちは通信エラー扱いとする
                    throw new PrinterException("Print Page Loop Wait Disconnect.");
                }

                // The received status updates the shared printer status, which the checks below
                // read.
                this.UpdatePrinterStatus(cpnpStatus);

                // Any state other than Printing or HeatWaiting is an error. An unrecoverable error
                // or low battery ends the page; a recoverable one is polled every 500 ms until it
                // clears, unless the app is in the background.
                if (this._printerStatus.Status != PrinterStatus.StatusType.Printing &&
                    this._printerStatus.Status != PrinterStatus.StatusType.HeatWaiting)
                {
                    // 印刷先にエラー検知
                    if (this._printerStatus.Status == PrinterStatus.StatusType.NotReturnableError)
                    {
                        // 印刷エラー
                        this._printResult.Result = PrinterConstants.PrintResultType.NotReturnableErrorEnd;
                        this._printResult.NotReturnableError = CPNPErrorToNotReturnableError(cpnpStatus.Error);
                        // This break also leads to SendEndPrint, and the page loop then stops
                        // because the result is no longer Continue.
                        break;
                    }
                    else if (this._printerStatus.Status == PrinterStatus.StatusType.LowBattery)
                    {
                        this._printResult.Result = PrinterConstants.PrintResultType.LowBatteryEnd;
                        break;
                    }
                    else
                    {
                        // In the background, a paper-pick wait ends as BackgroundEnd, and any
                        // other recoverable error ends as BackgroundErrorEnd; in the second case
                        // PrintedPage is not advanced.
                        if (this.IsBackground)
                        {
                            if (this._printerStatus.ReturnableError == PrinterStatus.ReturnableErrorType.PaperPickWait)
                            {
                                DebugLog.Info(this, "Background PaperPickWaitEnd end.");
                                this._printResult.Result = PrinterConstants.PrintResultType.BackgroundEnd;
                            }
                            else
                            {
                                DebugLog.Info(this, "Background error end.");
                                this._printResult.Result = PrinterConstants.PrintResultType.BackgroundErrorEnd;
                            }
                            break;
                        }

                        // Cancellation is checked here because a recoverable error could otherwise
                        // keep the loop polling without end.
                        cancelToken.ThrowIfCancellationRequested();
                        Thread.Sleep(500);
                        continue;
                    }
                }

                // プリントの進捗をアップデート
                this.UpdateCurrProgress(cpnpStatus);

                // Only 0x020000 (image data) and 0x02FFFF (OC data) count as data requests; for
                // any other request the loop waits the delay that PollingTime returns and polls
                // again.
                if (cpnpStatus.DataRequest != 0x020000 &&
                    cpnpStatus.DataRequest != 0x02FFFF)
                {
                    // プリンタの送信命令「ステータス要求」を受信(0x010000)する間隔になるようポーリング間隔を調整する 
                    // 満たない場合ポーリング待ち
                    Thread.Sleep(pollingTime.GetMilliseconds());
                    continue;
                }

                // ステータス要求以降送信時リセット
                pollingTime.Reset();

                // A data request counts as new only if at least one of its three counters differs
                // from the last one answered.
                if (cpnpStatus.DataRequestRetry != dataRequestRetry ||
                    cpnpStatus.ExtraDataRequest != extraDataRequest ||
                    cpnpStatus.ExtraDataRequest2 != extraDataRequest2)
                {
                    dataRequestRetry = cpnpStatus.DataRequestRetry;
                    extraDataRequest = cpnpStatus.ExtraDataRequest;
                    extraDataRequest2 = cpnpStatus.ExtraDataRequest2;
                }
                else
                {
                    // 送信済はミリ秒待ち
                    Thread.Sleep(10);
                    // A repeated request was already answered, so the loop checks again after 10
                    // ms instead of sending it a second time.
                    continue;
                }

                // The current status is passed to SendTransferQX and SendTransferOcDataQX; a
                // failed send is treated as a lost connection.
                if (cpnpStatus.DataRequest == 0x020000)
                {
                    DebugLog.Info(this, "Request JPG Data");

                    // イメージ送信
                    if (!this._trans.SendTransferQX(cpnpStatus))
                    {
                        // イメージ送信失敗 ソケットエラー発生
                        throw new PrinterException("SendTransfer Disconnect");
                    }
                }
                else if (cpnpStatus.DataRequest == 0x02FFFF)
                {
                    DebugLog.Info(this, "Request OC Data");

                    // OC(色ごと)データ送信
                    if (!this._trans.SendTransferOcDataQX(cpnpStatus))
                    {
                        // OC(色ごと)データ送信失敗 ソケットエラー発生
                        throw new PrinterException("SendTransferOcData Disconnect");
                    }
                }
            }

            // 印刷終了
            this._trans.SendEndPrint();
        }

        /// <summary>        
        /// 印刷情報（CPNP用）
        /// </summary>
        /// <param name="connected">プリンタから受信したステータスデータ</param>
        private void UpdateCurrProgress(CPNPConnected connected)
        {
            PrinterStatus.PrintingProgressType progress;
            long status = connected.DeviceStatus;

            // Progress is keyed by the offset from 0xFF02. For example, DeviceStatus 0xFF07 gives
            // offset 5, which is Cyan.
            switch (status - 0xFF02)
            {
                case 0x0001:
                    // イエロー(0xFF03)
                    progress = PrinterStatus.PrintingProgressType.Yellow;
                    break;
                case 0x0003:
                    // マゼンタ(0xFF05)
                    progress = PrinterStatus.PrintingProgressType.Magenta;
                    break;
                case 0x0005:
                    // シアン(0xFF07)
                    progress = PrinterStatus.PrintingProgressType.Cyan;
                    break;
                case 0x0007:
                    // オーバーコート(0xFF09)
                    progress = PrinterStatus.PrintingProgressType.Overcoat;
                    break;
                case 0x0000:
                case 0x0002:
                case 0x0004:
                case 0x0006:
                // Offsets 0, 2, 4, 6 and 9 leave the progress unchanged and send no notification.
                case 0x0009:
                    // 通知しない
                    progress = PrinterStatus.PrintingProgressType.None;
                    break;
                default:
                    // 準備中
                    progress = PrinterStatus.PrintingProgressType.Prepare;
                    break;
            }

            // Any status outside the listed offsets, such as 0xFF0C (offset 0x0A), is reported as
            // Prepare.
            if (progress != PrinterStatus.PrintingProgressType.None)
            {
                // 疑似通知
                this._printerStatus.Progress = progress;
                this.ChangeStatusNotify();
            }
        }

        #endregion
    }
}
