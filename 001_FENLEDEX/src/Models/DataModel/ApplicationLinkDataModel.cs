/*
 * Holds the flags that decide whether incoming file-open requests and voice-interaction commands
 * are dropped. IsIgnoringOpenFile combines the processing flags, current page, printer type and
 * popup state with a manual flag toggled by BeginIgnoringOpenFile and EndIgnoringOpenFile. The
 * voice-interaction gate pairs a bool with a one-slot SemaphoreSlim:
 * BeginIgnoringOpenVoiceInteraction takes the slot without waiting, End and Clear give it back,
 * and GetIgnoringOpenVoiceInteractionState waits up to 500 ms for it before reading the flags.
 * Setting IsVoiceInteractionInProcessing to false also deletes the temporary voice-interaction
 * directory.
 */
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages;
using FENLEDEX.Views.Pages.Base;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENLEDEX.Models.DataModel
{
    /// <summary>
    /// FENLEDEX application link data model
    /// </summary>
    public class ApplicationLinkDataModel : DataModelBase
    {
        #region data for voice interaction viewmodel
        /// <summary>
        /// 音声操作ViewModelで使用続ける処理で音声操作によるページ遷移操作要求を破棄させるフラグ
        /// Application 側で扱う音声操作／ディープリンクによるページ遷移でこのフラグが ture の場合は処理を行わない。
        /// </summary>
        private bool _isIgnoringOpenFile = false;
        /// <summary>
        /// 受け取った音声操作を処理している過程の間、命令を破棄させるフラグ
        /// </summary>
        private bool _isVoiceInteractionInProcessing = false;
        /// <summary>
        /// 音声認識からのVoiceInteractionをIgnoringする時間
        /// </summary>
        private const int IgnoringOpenVoiceInteractionWaitTimeout = 500;
        /// <summary>
        /// Initial and maximum count are both 1, so the slot is either free (count 1) or held
        /// (count 0).
        /// </summary>
        private SemaphoreSlim _semIgnoringOpenVoiceInteractionWait = new SemaphoreSlim(1, 1); /* Limit access to Ignoring officers to 1 thread */
        private bool _ignoringOpenVoiceInteraction = false;

        /// <summary>
        /// ファイルオープン処理中かどうか
        /// </summary>
        public bool IsOpenInProcessing { get; set; }

        /// <summary>
        /// 音声認識からのファイルオープン操作を受け付けるかどうか（Read Only）
        /// </summary>
        public bool IsIgnoringOpenFile
        {
            get
            {
                // Checks run in order and the first true wins; the manual flag is read only when
                // all others pass. Example: on HomePage with a known printer, no popup and no
                // processing, the result is just _isIgnoringOpenFile.
                if (true == IsOpenInProcessing)
                {
                    return true;
                }
                if (true == IsVoiceInteractionInProcessing)
                {
                    return true;
                }
                // A current page that is not a BasePage becomes null here, fails the HomePage
                // test, and requests are ignored.
                if (false == (NavigationService.Instance.CurrentPage as BasePage is HomePage))
                {
                    return true;
                }
                if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType == Library.Constants.PrinterTypeConstans.PrinterType.Unknown)
                {
                    return true;
                }
                if (NavigationService.Instance.IsDisplayingPopup)
                {
                    return true;
                }
                return _isIgnoringOpenFile;
            }
        }
        /// <summary>
        /// 音声認識からのファイルオープン操作を受け付けないセットに呼ぶメソッド
        /// </summary>
        public void BeginIgnoringOpenFile()
        {
            _isIgnoringOpenFile = true;
        }
        /// <summary>
        /// 音声認識からのファイルオープン操作を受け付けるセットに呼ぶメソッド
        /// </summary>
        public void EndIgnoringOpenFile()
        {
            _isIgnoringOpenFile = false;
        }

        /// <summary>
        /// 音声認識ViewModelで命令を処理している過程の間、命令を破棄する
        /// </summary>
        public bool IsVoiceInteractionInProcessing
        {
            get
            {
                return _isVoiceInteractionInProcessing;
            }
            set
            {
                // Cleanup happens only when the flag is cleared; a failed delete is logged and
                // swallowed so the flag is still updated.
                if (false == value)
                {
                    /* Topへ戻ってきたら、消さないで残っている音声認識フォルダを消去する */
                    try
                    {
                        string voiceInteractionPath = PathEx.GetDirectoryPath(DirectoryKey.TmpVoiceInteraction);
                        if (FileEx.Exists(voiceInteractionPath))
                        {
                            // true removes the directory itself, not only its contents.
                            FileEx.DeleteDirectory(voiceInteractionPath, true);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog.Error(null, e);
                    }
                }
                _isVoiceInteractionInProcessing = value;
            }
        }

        /// <summary>
        /// 音声認識からのVoiceInteractionを破棄するかどうか（Read Only）
        /// </summary>
        public async Task<bool> GetIgnoringOpenVoiceInteractionState()
        {
            BasePage page = NavigationService.Instance.CurrentPage as BasePage;
            // Pages whose view model does not handle voice interaction always ignore it.
            if (false == page.ViewModel is ApplicationVoiceInteractionViewModelBase)
            {
                return true;
            }
            
            // While Begin holds the slot this waits up to 500 ms; after the timeout the flags are
            // read whether or not the slot was taken.
            await _semIgnoringOpenVoiceInteractionWait.WaitAsync(IgnoringOpenVoiceInteractionWaitTimeout); /* 500 ms timeout */

            if (App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing)
            {
                return true;
            }
            // A tips popup alone does not block voice interaction; any other popup does.
            if (NavigationService.Instance.IsDisplayingPopup && false == NavigationService.Instance.IsDisplayingTipsPopup)
            {
                return true;
            }
            if (NavigationService.Instance.IsDisplayingAlert)
            {
                // With an alert shown, voice input passes only when a HomeViewModel is showing its
                // firmware-update message and the ignore flag is clear. Example: the view model is
                // not a HomeViewModel, so ?. gives null, ?? gives false, and the result is true.
                return !((page.ViewModel as HomeViewModel)?.IsFirmUpMessageShowing ?? false) || _ignoringOpenVoiceInteraction; /*Alert*/
            }
            return _ignoringOpenVoiceInteraction; /*IgnroingFileOpen*/
        }

        /// <summary>
        /// 音声認識からのVoiceInteractionを破棄セットに呼ぶメソッド
        /// </summary>
        public void BeginIgnoringOpenVoiceInteraction()
        {
            try
            {
                // Wait(0) takes the slot without blocking when it is free; when it is already held
                // nothing is taken, so the count stays 0.
                if (_semIgnoringOpenVoiceInteractionWait.CurrentCount > 0)
                {
                    /* Being waiting access by another thread */
                    _semIgnoringOpenVoiceInteractionWait.Wait(0); /* Prevent SemaphoreFullException */
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }

            _ignoringOpenVoiceInteraction = true;
        }
        /// <summary>
        /// 音声認識からのVoiceInteractionを破棄解除に呼ぶメソッド
        /// </summary>
        public void EndIgnoringOpenVoiceInteraction()
        {
            try
            {
                // Release only when the slot is held, so the count never goes above its maximum of
                // 1.
                if (_semIgnoringOpenVoiceInteractionWait.CurrentCount == 0)
                {
                    _semIgnoringOpenVoiceInteractionWait.Release();
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
            _ignoringOpenVoiceInteraction = false;
        }

        /// <summary>
        /// 音声認識からのVoiceInteractionを破棄解除して、再度音声認識を受け付けるようにしたいときに呼ぶメソッド
        /// </summary>
        public void ClearIgnoringOpenVoiceInteraction()
        {
            // Same steps as EndIgnoringOpenVoiceInteraction: free the slot if held and clear the
            // ignore flag.
            try
            {
                if (_semIgnoringOpenVoiceInteractionWait.CurrentCount == 0)
                {
                    _semIgnoringOpenVoiceInteractionWait.Release();
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
            _ignoringOpenVoiceInteraction =false;
        }
        #endregion
    }
}
