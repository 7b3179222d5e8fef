/*
 * Runs a QR scanning page that returns to the previous page with a result dictionary: the scanned
 * text, a request for manual entry, a cancel or a timeout. OnAppearing starts a one-shot 10 second
 * timer and turns scanning and analysis on. The timer, OnSleep, OnBack and the back button all end
 * in OnCancel, while the scan and manual commands pop the page directly. Each exit path sets
 * _isClosing, which makes OnCancel return early from then on. Camera interruptions reported
 * through CaptureSessionInterrupted pause the timer and block both the timeout and scan
 * registration until the session resumes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    public class QRCodeReaderViewModel : ApplicationViewModelBase
    {
        private bool _isCameraSesssionInterrupted;
        private ICommand _scanRegistCommand;
        private ICommand _manualRegistCommand;
        /// <summary>
        /// QX10 gets its own text; every other printer type, including the enum default kept when
        /// Initialize received null, falls back to the CP2ndG description.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                switch (_printerType)
                {
                    case PrinterTypeConstans.PrinterType.QX10:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Description_QX10;
                    default:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Description_CP2ndG;
                }
            }
        }
        public bool IsCameraSesssionInterrupted
        {
            get { return _isCameraSesssionInterrupted; }
            set { SetProperty(ref _isCameraSesssionInterrupted, value); }
        }
        public ICommand ScanRegistCommand
        {
            get
            {
                if (_scanRegistCommand == null)
                {
                    _scanRegistCommand = new DelegateCommand(OnScanRegist);
                }

                return _scanRegistCommand;
            }
        }
        public ICommand ManualRegistCommand
        {
            get
            {
                if (_manualRegistCommand == null)
                {
                    _manualRegistCommand = new AsyncDelegateCommand(OnManualRegist);
                }

                return _manualRegistCommand;
            }
        }
        private bool _isScanning = true;
        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value); }
        }
        private bool _isAnalyzing;
        public bool IsAnalyzing
        {
            get { return _isAnalyzing; }
            set
            {
                SetProperty(ref _isAnalyzing, value);
                // Manual registration is enabled exactly while analysis runs, so turning analysis
                // off on any exit also disables the manual button.
                IsManualRegistEnabled = value;
            }
        }
        private ZXing.Result _scanResult;
        public ZXing.Result ScanResult
        {
            get { return _scanResult; }
            set { SetProperty(ref _scanResult, value); }
        }
        private bool _isManualRegistEnabled;
        public bool IsManualRegistEnabled
        {
            get { return _isManualRegistEnabled; }
            set { SetProperty(ref _isManualRegistEnabled, value); }
        }
        private const int QrCodeScanTimeoutInterval = 10 * 1000; // 10 second
        /// <summary>
        /// Created once per view model; after OnDisappearing disposes it and sets it to null, the
        /// null checks make OnAppearing and the interruption handler skip all timer handling.
        /// </summary>
        private Timer _scaningStopTimer = new Timer(QrCodeScanTimeoutInterval);
        private PrinterTypeConstans.PrinterType _printerType;
        private bool _isNoBack;
        private bool _isClosing;
        public QRCodeReaderViewModel()
        {
            // On CP1300 the hardware back button never cancels; OnBack still cancels.
            if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.CP1300)
            {
                _isNoBack = true;
            }
            // System.Timers.Timer raises Elapsed off the UI thread, so the checks and the cancel
            // are queued to the main thread. An interrupted camera, or a page that has already
            // stopped scanning or analyzing, does not time out.
            _scaningStopTimer.Elapsed += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (IsCameraSesssionInterrupted)
                    {
                        return;
                    }
                    if (!IsScanning || !IsAnalyzing)
                    {
                        return;
                    }

                    OnCancel(isTimeout: true);
                });
            };
            // The timer fires once per Start; a new countdown needs another Start.
            _scaningStopTimer.AutoReset = false;
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);
            // Without a parameter _printerType keeps its enum default.
            if (param != null)
            {
                _printerType = (PrinterTypeConstans.PrinterType)param;
            }
        }
        public override void OnAppearing()
        {
            base.OnAppearing();

            // The timeout is not started while the camera is interrupted;
            // StopScaningTimerAndShowInterruptedLabel starts it when the session resumes. The
            // Enabled check keeps a running countdown from being restarted.
            if (!IsCameraSesssionInterrupted)
            {
                if (_scaningStopTimer != null && !_scaningStopTimer.Enabled)
                {
                    _scaningStopTimer.Start();
                }
            }

            IsScanning = true;
            IsAnalyzing = true;
        }

        public override void OnDisappearing()
        {
            // Disposing stops the countdown and releases the timer; the null then tells
            // OnAppearing and the interruption handler to leave it alone.
            _scaningStopTimer?.Dispose();
            _scaningStopTimer = null;
            IsAnalyzing = false;
            IsScanning = false;
            base.OnDisappearing();
        }

        public override void OnSleep()
        {
            // Putting the app to sleep cancels the scan as a plain cancel, not a timeout.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnCancel(isTimeout: false);
            });

            base.OnSleep();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Unlike OnBackButtonPressed, this ignores _isNoBack and always cancels.
        /// </summary>
        public override void OnBack(object param = null, bool animated = true)
        {
            OnCancel(isTimeout: false);
        }

        /// <summary>
        /// Returns true in every case; only the cancel depends on _isNoBack, which is set for
        /// CP1300 and while a registration pop is running.
        /// </summary>
        public override bool? OnBackButtonPressed()
        {
            if (!_isNoBack)
            {
                OnCancel(isTimeout: false);
            }

            return true;
        }

        /// <summary>
        /// Callers may report from any thread, since the work is queued to the main thread.
        /// </summary>
        public void CaptureSessionInterrupted(bool interrupted)
        {
            StopScaningTimerAndShowInterruptedLabel(interrupted);
        }

        private void OnScanRegist()
        {
            DebugLog.Info(this, "OnScanRegist Recieved");

            // A tap before any code has been read does nothing and keeps the page open.
            if (ScanResult == null || string.IsNullOrEmpty(ScanResult.Text))
            {
                DebugLog.Info(this, "ScanResult is Null or Empty!");
                return;
            }
            if (IsCameraSesssionInterrupted)
            {
                return;
            }
            // Setting _isClosing before the pop makes a later timeout, sleep or back press return
            // early from OnCancel instead of popping again.
            _isNoBack = true;
            _isClosing = true;
            IsScanning = false;
            IsAnalyzing = false;
            
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    // ScanResult.Text is read here, when the queued work runs on the main thread,
                    // after the scan flags were cleared.
                    Dictionary<string, string> ReturnParam = new Dictionary<string, string>()
                    {
                        {"SourcePage", "QRCodeReader"},
                        {"RegistType", "QR"},
                        {"QRCode", ScanResult.Text}
                    };

                    // On Android the pop is requested as modal; on other platforms it is not.
                    bool isModal = false;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        isModal = true;
                    }
                    await PopAsync(ReturnParam, isModal);
                    // Cleared once the pop completes, so back presses cancel again; _isClosing
                    // stays set.
                    _isNoBack = false;
                }
            );
        }
        /// <summary>
        /// Mirrors OnScanRegist without a scanned code and without the interruption check, and runs
        /// directly in the async command rather than through BeginInvokeOnMainThread.
        /// </summary>
        private async Task OnManualRegist()
        {
            _isNoBack = true;
            _isClosing = true;
            IsScanning = false;
            IsAnalyzing = false;

            Dictionary<string, string> ReturnParam = new Dictionary<string, string>()
            {
                {"SourcePage", "QRCodeReader"},
                {"RegistType", "Manual"}
            };
            
            bool isModal = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                isModal = true;
            }
            await PopAsync(ReturnParam, isModal);
            _isNoBack = false;
        }
        private void OnCancel(bool isTimeout = false)
        {
            // The first exit wins: the timer, sleep, back and both registration commands set
            // _isClosing, so any later cancel is dropped.
            if (_isClosing)
            {
                return;
            }
            // These flags change synchronously, before the queued pop runs, so a timer tick
            // handled meanwhile sees IsScanning false and returns.
            _isClosing = true;
            IsScanning = false;
            IsAnalyzing = false;

            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    // Receivers get "ScanTimeout" for a timeout and the exact string "Canceld" for
                    // every other cancel.
                    Dictionary<string, string> ReturnParam = new Dictionary<string, string>()
                    {
                        {"SourcePage", "QRCodeReader"},
                        {"RegistType",  isTimeout ? "ScanTimeout" : "Canceld"}
                    };
                    
                    bool isModal = false;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        isModal = true;
                    }
                    await PopAsync(ReturnParam, isModal);
                }
            );
        }
        private void StopScaningTimerAndShowInterruptedLabel(bool interrupted)
        {
            // The flag and the timer change together on the main thread, where the Elapsed handler
            // also does its checks.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsCameraSesssionInterrupted = interrupted;
                if (_scaningStopTimer != null)
                {
                    if (interrupted)
                    {
                        _scaningStopTimer.Stop();
                    }
                    else
                    {
                        if (!_scaningStopTimer.Enabled)
                        {
                            // Start after Stop begins a full new interval: a session interrupted 7
                            // seconds in and then resumed times out 10 seconds after resuming, not
                            // 3.
                            _scaningStopTimer.Start();
                        }
                    }
                }
            });
        }
    }
}
