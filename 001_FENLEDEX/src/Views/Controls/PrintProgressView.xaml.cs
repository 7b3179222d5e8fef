/*
 * Shows print progress as four colour marks (yellow, magenta, cyan, gray) and makes them blink.
 * The Progress and IsRunning bindable properties drive the display. A Progress change while
 * running stops any existing timer and cancels animations, then shows the marks up to the current
 * colour. It then starts a timer that blinks either all marks (Prepare) or only the current
 * colour. IsRunning must already be true when Progress changes; otherwise the change only tears
 * blinking down, and switching IsRunning to true later starts nothing by itself.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Library.Log;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// 印刷進捗表示コントロール
    /// </summary>
    public partial class PrintProgressView : ContentView
    {

        #region enumeration
        public enum ProgressType
        {
            None,
            Prepare,
            Yellow,
            Magenta,
            Cyan,
            Gray
        }

        private enum MarkIndex
        {
            Yellow, Magenta, Cyan, Gray, All
        }
        #endregion // enumeration

        #region constant
        /// <summary>
        /// 点滅する周期
        /// </summary>
        const double AnimationTimeInterval = 750;

        #endregion // constant

        /// <summary>
        /// プログレスバーの実行中かどうか（デフォルト false）
        /// </summary>
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create("IsRunning", typeof(bool), typeof(PrintProgressView), false, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnRunningProperyChanged));


        public static readonly BindableProperty ProgressProperty = BindableProperty.Create("Progress", typeof(ProgressType), typeof(PrintProgressView), ProgressType.None, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnProgressPropertyChanged));

        /// <summary>
        /// Mark frames in yellow, magenta, cyan, gray order, so positions 0 to 3 match the indexes
        /// chosen in OnProgressPropertyChanged; VisibleMark reads all four.
        /// </summary>
        private List<Frame> ColorMarks;

        /// <summary>
        /// Null whenever nothing is blinking; each restart stops and disposes the previous timer,
        /// so at most one timer drives the marks.
        /// </summary>
        private System.Timers.Timer FlashingTimer;


        public ProgressType Progress
        {
            get { return (ProgressType)GetValue(ProgressProperty); }
            set
            {
                SetValue(ProgressProperty, value);
            }
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set
            {
                SetValue(IsRunningProperty, value);
            }
        }


        public PrintProgressView()
        {
            DebugLog.Verbose(this, "Called Constructor");
            InitializeComponent();
            ColorMarks = new List<Frame>() { YellowMark, MagentaMark, CyanMark, GrayMark };
        }

        ~PrintProgressView()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }


        private static void OnProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressView = bindable as PrintProgressView;
            var oldProgress = (PrintProgressView.ProgressType)oldValue;
            var nowProgress = (PrintProgressView.ProgressType)newValue;

            if (progressView == null)
            {
                return;
            }

            // When not running, any new value only stops blinking, whatever that value is.
            if (!progressView.IsRunning)
            {
                progressView.FlashingTimer?.Stop();
                progressView.FlashingTimer?.Dispose();
                progressView.FlashingTimer = null;
                CancelAllAnimations(progressView.ColorMarks);
                return;
            }

            // An unchanged value keeps the current timer and animation running instead of
            // restarting them.
            if (oldProgress == nowProgress)
            {
                return;
            }

            // The old timer must be stopped before a new one is made, or two timers would blink
            // the marks out of step.
            progressView.FlashingTimer?.Stop();
            progressView.FlashingTimer?.Dispose();
            progressView.FlashingTimer = null;
            CancelAllAnimations(progressView.ColorMarks);

            // INFO: MarkIndex.All -> CurrentColorIndex = 4

            var progressColorIndex = -1;

            switch (nowProgress)
            {
                case ProgressType.Yellow:
                    progressColorIndex = 0;
                    break;
                case ProgressType.Magenta:
                    progressColorIndex = 1;
                    break;
                case ProgressType.Cyan:
                    progressColorIndex = 2;
                    break;
                    case ProgressType.Gray:
                        progressColorIndex = 3;
                    break;
                case ProgressType.Prepare:
                case ProgressType.None:
                    // Index 4 is above every mark position, so VisibleMark shows all four marks.
                    progressColorIndex = 4;
                    break;
                default:
                    break;
            }

            // Example: Magenta gives index 1, so yellow and magenta are visible and cyan and gray
            // are hidden.
            VisibleMark(progressColorIndex, progressView.ColorMarks);


            /**
             * <summary>
             * 全Markを点滅させる（印刷開始前）
             * </summary>
            */
            if (nowProgress == ProgressType.Prepare)
            {
                // Captured by the timer closure and flipped on each tick. Starting false means the
                // first tick fades to opaque, which the marks already are after SetVisible.
                var fadeFlag = false;
                progressView.FlashingTimer = new System.Timers.Timer(AnimationTimeInterval);
                progressView.FlashingTimer.Elapsed += (sender, e) =>
                {
                    // System.Timers.Timer raises Elapsed off the UI thread, so the frame
                    // animations are marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BlinkMark(progressView.YellowMark, fadeFlag);
                        BlinkMark(progressView.MagentaMark, fadeFlag);
                        BlinkMark(progressView.CyanMark, fadeFlag);
                        BlinkMark(progressView.GrayMark, fadeFlag);
                        fadeFlag = !fadeFlag;
                    });
                };
                progressView.FlashingTimer.Start();
            }
            else if (progressColorIndex > -1 && progressColorIndex < 4)
            {
                // The current mark starts transparent, so the first tick (fadeFlag false) fades it
                // in.
                progressView.ColorMarks[progressColorIndex].Opacity = 0;
                var fadeFlag = false;
                progressView.FlashingTimer = new System.Timers.Timer(AnimationTimeInterval);
                progressView.FlashingTimer.Elapsed += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BlinkMark(progressView.ColorMarks[progressColorIndex], fadeFlag);
                        fadeFlag = !fadeFlag;
                    });
                };
                progressView.FlashingTimer.Start();
            }
        }

        private static void OnRunningProperyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressView = bindable as PrintProgressView;
            var isRunning = (bool)newValue;

            // Only the switch to false acts; turning IsRunning on does not start blinking until
            // Progress changes.
            if (!isRunning)
            {
                progressView.FlashingTimer?.Stop();
                progressView.FlashingTimer?.Dispose();
                progressView.FlashingTimer = null;
                CancelAllAnimations(progressView.ColorMarks);
            }
        }

        private static void CancelAllAnimations(List<Frame> marks)
        {
            foreach (var mark in marks)
            {
                mark.CancelAnimations();
            }
        }

        private static void VisibleMark(int CurrentColorIndex, List<Frame> marks)
        {
            var visible = true;
            // Marks are shown in order until the first position past CurrentColorIndex; from then
            // on, every later mark is hidden. With -1, all four are hidden.
            for (var index = 0; index < 4; index ++ )
            {
                // -1は0
                if (index > CurrentColorIndex)
                {
                    visible = false;
                }
                SetVisible(marks[index], visible);
            }
        }

        private static void SetVisible(Frame frame, bool isVisible)
        {
            frame.IsVisible = isVisible;
            // Resets any opacity left mid-fade by a cancelled animation.
            frame.Opacity = 1.0;
        }

        /// <summary>
        /// Each call runs a 250 ms fade without awaiting it: true fades to transparent and false
        /// fades to opaque. With the 750 ms timer, each fade finishes well before the next tick.
        /// </summary>
        private static void BlinkMark(Frame frame, bool fadeFlag)
        {
            if (fadeFlag)
            {
                frame.FadeTo(0.0d, 250);
            }
            else
            {
                frame.FadeTo(1.0d, 250);
            }
        }
    }
}
