/*
 * Keeps a bounded undo/redo history of page orders for reshuffling, and drives the trimming screen
 * that adjusts one image inside its layout section. Initialize takes the page, section index,
 * result callback and two flags. OnImageAreaSizeChanged then sizes the clip and image rectangles,
 * restores the image form's saved scale, rotation, translation and matrix into bound properties,
 * and sets _baseImageRatio and _trimmingRatio. The rotate, reset, fit and fill commands rewrite
 * those properties; fit and fill also read ClipRect, BitmapRect and _trimmingRatio. ExecuteDone
 * turns SkiaMatrix into trimming and placement matrices, hands them to the callback and pops the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using SkiaSharp;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// Holds one snapshot of the page order per reshuffle. ReShuffleCount is the stack index of the
    /// current snapshot, and ReShuffleUndoCount is how many undo steps sit ahead of it for redo.
    /// Index 0 is expected to hold the base order, pushed with PushLayoutPages right after
    /// ClearCount, so that the counter and the stack index stay aligned.
    /// </summary>
    internal class ReShuffleUndoRedoHandler
    {
        /// <summary>
        /// Caps both the reshuffles kept after the base snapshot and the number of consecutive
        /// undos. At the cap, OnReShuffle drops the oldest snapshot instead of advancing
        /// ReShuffleCount.
        /// </summary>
        private const int MaxReShuffleUndoRedoCount = 30;

        /// <summary>
        /// Each entry is its own List built by PushLayoutPages, holding the pages in preview order.
        /// </summary>
        private List<List<LayoutPage>> _shuffleUndoStack = new List<List<LayoutPage>>();
        private int ReShuffleCount { get; set; } = 0;
        private int ReShuffleUndoCount { get; set; } = 0;

        /// <summary>
        /// Empties the history. The next push then lands at index 0 while ReShuffleCount is 0.
        /// </summary>
        public void ClearCount()
        {
            ReShuffleCount = 0;
            ReShuffleUndoCount = 0;
            _shuffleUndoStack.Clear();
        }

        /// <summary>
        /// Appends a snapshot taken from the preview list's items in order; a null list pushes
        /// nothing. The counters are left alone, so a direct call only suits the base snapshot,
        /// while OnReShuffle adjusts the counters before calling it.
        /// </summary>
        public void PushLayoutPages(Models.Layout.LayoutPreviewPageList layoutPreviewPageList)
        {
            if (layoutPreviewPageList == null) return;

            var layoutPages = new List<LayoutPage>();

            foreach (var item in layoutPreviewPageList.Items)
            {
                layoutPages.Add(item.LayoutPage);
            }

            _shuffleUndoStack.Add(layoutPages);
        }

        /// <summary>
        /// Records a new reshuffle result as the current snapshot. Below the cap ReShuffleCount
        /// advances; at the cap the oldest snapshot is removed, so every entry shifts down and the
        /// index stays at 30. Redo entries past the current index are discarded because a new
        /// branch replaces them. Example: base push plus two reshuffles gives count 2 and entries
        /// 0..2; one undo gives count 1; a reshuffle then advances to 2, cuts entry 2 and pushes
        /// the new order at index 2.
        /// </summary>
        public void OnReShuffle(Models.Layout.LayoutPreviewPageList layoutPreviewPageList)
        {
            if (layoutPreviewPageList == null) return;

            if (_shuffleUndoStack.Count > 0 && ReShuffleCount >= MaxReShuffleUndoRedoCount)
            {
                _shuffleUndoStack.RemoveAt(0);
            }
            else
            {
                ReShuffleCount++;
            }
            ReShuffleUndoCount = 0;

            if (_shuffleUndoStack.Count > ReShuffleCount)
            {
                _shuffleUndoStack.RemoveRange(ReShuffleCount, _shuffleUndoStack.Count - ReShuffleCount);
            }

            PushLayoutPages(layoutPreviewPageList);
        }

        /// <summary>
        /// Steps back one snapshot and returns it. If undo is disabled after the step, because
        /// index 0 was reached or 30 undos were taken in a row, the index is pinned to 0 and the
        /// base order is returned. The result is null when the index leaves the stack, e.g. a call
        /// made while ReShuffleCount is already 0 gives index -1.
        /// </summary>
        public List<LayoutPage> OnReShuffleUndo()
        {
            ReShuffleCount--;
            ReShuffleUndoCount++;

            if (!IsUndoEnabled())
            {
                ReShuffleCount = 0;
            }

            return GetLayoutPages(ReShuffleCount);
        }

        /// <summary>
        /// The counters change without checks, so IsRedoEnabled is what guards this call. The
        /// result is null when the index passes the end of the stack.
        /// </summary>
        public List<LayoutPage> OnReShuffleRedo()
        {
            ReShuffleCount++;
            ReShuffleUndoCount--;

            return GetLayoutPages(ReShuffleCount);
        }

        /// <summary>
        /// Undo needs a snapshot before the current one, and it stops after 30 consecutive undos.
        /// </summary>
        public bool IsUndoEnabled()
        {
            if (ReShuffleCount == 0)
            {
                return false;
            }

            if (ReShuffleUndoCount >= MaxReShuffleUndoRedoCount)
            {
                return false;
            }

            return true;
        }

        public bool IsRedoEnabled()
        {
            // ReShuffleUndoCount counts undos not yet redone or replaced by a new reshuffle; any
            // non-zero value enables redo.
            if (ReShuffleUndoCount == 0)
            {
                return false;
            }

            return true;
        }

        public List<LayoutPage> GetCurrentPages()
        {
            return GetLayoutPages(ReShuffleCount);
        }

        /// <summary>
        /// Deletes the page at pageIndex from every snapshot long enough to contain it, so the
        /// snapshots stay aligned with a page removed from the layout. Negative indexes are
        /// ignored.
        /// </summary>
        public void RemoveUndoStackPage(int pageIndex)
        {
            if (pageIndex < 0) return;

            _shuffleUndoStack.ForEach(obj =>
            {
                if (obj.Count > pageIndex)
                {
                    obj.RemoveAt(pageIndex);
                }
            });
        }

        /// <summary>
        /// Returns the snapshot at index, or null when the stack is empty or the index is outside
        /// 0..Count-1.
        /// </summary>
        private List<LayoutPage> GetLayoutPages(int index)
        {
            if (_shuffleUndoStack.Count > 0 && index >= 0 && _shuffleUndoStack.Count > index)
            {
                return _shuffleUndoStack[index];
            }

            return null;
        }
    }

    // Reflect delegate
    internal class TrimmingResultArgs
    {
        /// <summary>
        /// SkiaMatrix's six components copied unchanged into AffineMatrix order, i.e. the on-screen
        /// edit.
        /// </summary>
        public AffineMatrix TrimmingMatrix { get; set; }
        /// <summary>
        /// DefaultMatrix followed by the edit, with its translation rescaled to base-image units,
        /// plus any center correction.
        /// </summary>
        public AffineMatrix Matrix { get; set; }
        /// <summary>
        /// Fit when the Fit button is visible or when neither button is; Fill only when Fill alone
        /// is visible. OnImageAreaSizeChanged reads the form's saved state to choose the button to
        /// show.
        /// </summary>
        public ImageForm.FitFillState FitFillButtonState { get; set; }
    }

    /// <summary>
    /// Layout trimming page view model.
    /// </summary>
    public class LayoutTrimmingViewModel : ApplicationVoiceInteractionViewModelBase
    {
        /// <summary>
        /// Reinitialize parameter key name indicating whether the display is the first.
        /// </summary>
        /// <see cref="ViewModelBase.OnBack(object, bool)"/>
        /// <seealso cref="FENLEDEX.Views.Pages.LayoutPreviewPage"/>
        public const string ReinitializeParamIsFirstDisplayKey = "IsFirstDisplay";

        #region Binding properties

        /// <summary>
        /// Screen-space transform of the bitmap. OnImageAreaSizeChanged restores it from the form's
        /// TransformMatrix, and ExecuteDone reads it to build both result matrices.
        /// </summary>
        SKMatrix _SkiaMatrix;
        /// <summary>
        /// Gets or sets the skia matrix.
        /// </summary>
        /// <value>The skia matrix.</value>
        public SKMatrix SkiaMatrix
        {
            get { return _SkiaMatrix; }
            set { SetProperty(ref _SkiaMatrix, value); }
        }

        /// <summary>
        /// Bitmap bounds in the view's drawing units. Done, fit and fill read it to convert between
        /// view and image sizes; this class only reads it.
        /// </summary>
        SKRect _bitmapRect;
        /// <summary>
        /// Gets or sets the bitmap rect.
        /// </summary>
        /// <value>The bitmap rect.</value>
        public SKRect BitmapRect
        {
            get { return _bitmapRect; }
            set { SetProperty(ref _bitmapRect, value); }
        }

        /// <summary>
        /// Offset in screen units: the saved Translate times _baseImageRatio. ExecuteDone applies
        /// its center correction only when this is zero.
        /// </summary>
        PointF _translation;
        /// <summary>
        /// Gets or sets the translation.
        /// </summary>
        /// <value>The translation.</value>
        public PointF Translation
        {
            get { return _translation; }
            set { SetProperty(ref _translation, value); }
        }

        /// <summary>
        /// Starts at DefaultScale. Fit and fill write their computed scale times _trimmingRatio
        /// here.
        /// </summary>
        float _scale = DefaultScale;
        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        /// <value>The scale.</value>
        public float Scale
        {
            get { return _scale; }
            set { SetProperty(ref _scale, value); }
        }

        /// <summary>
        /// In degrees. ExecuteRotate90 always leaves one of -90, 0, 90 or 180 here.
        /// </summary>
        float _rotation = 0;
        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        /// <value>The rotation.</value>
        public float Rotation
        {
            get { return _rotation; }
            set { SetProperty(ref _rotation, value); }
        }

        ImageForm _baseImageForm;
        /// <summary>
        /// Gets or sets the base image form.
        /// </summary>
        /// <value>The base image form.</value>
        public ImageForm BaseImageForm
        {
            get { return _baseImageForm; }
            set { SetProperty(ref _baseImageForm, value); }
        }

        /// <summary>
        /// Base image bounds scaled by _baseImageRatio and centered in the image area.
        /// </summary>
        Rectangle _imageRect;
        /// <summary>
        /// Gets or sets the image rect.
        /// </summary>
        /// <value>The image rect.</value>
        public Rectangle ImageRect
        {
            get { return _imageRect; }
            set { SetProperty(ref _imageRect, value); }
        }

        /// <summary>
        /// The trim rectangle's shape, scaled to fit inside the margins and centered in the image
        /// area.
        /// </summary>
        Rectangle _clipRect;
        /// <summary>
        /// Gets or sets the clip rect.
        /// </summary>
        /// <value>The clip rect.</value>
        public Rectangle ClipRect
        {
            get { return _clipRect; }
            set { SetProperty(ref _clipRect, value); }
        }

        bool _isEnabledInSliderDragging;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled in slider dragging.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled in slider dragging; otherwise, <c>false</c>.</value>
        public bool IsEnabledInSliderDragging
        {
            get { return _isEnabledInSliderDragging; }
            set { SetProperty(ref _isEnabledInSliderDragging, value); }
        }

        bool _isEnabledInTouchProcessing;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled in touch processing.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled in touch processing; otherwise, <c>false</c>.</value>
        public bool IsEnabledInTouchProcessing
        {
            get { return _isEnabledInTouchProcessing; }
            set { SetProperty(ref _isEnabledInTouchProcessing, value); }
        }

        bool _isDraggingSlider;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is dragging slider.
        /// </summary>
        /// <value><c>true</c> if this instance is dragging slider; otherwise, <c>false</c>.</value>
        public bool IsDraggingSlider
        {
            get { return _isDraggingSlider; }
            set
            {
                // Keeps IsEnabledInSliderDragging as the inverse, updated before this property's
                // own notification.
                IsEnabledInSliderDragging = !value;
                SetProperty(ref _isDraggingSlider, value);
            }
        }

        bool _isProcessingTouchEvent;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is processing touch event.
        /// </summary>
        /// <value><c>true</c> if this instance is processing touch event; otherwise, <c>false</c>.</value>
        public bool IsProcessingTouchEvent
        {
            get { return _isProcessingTouchEvent; }
            set
            {
                // Keeps IsEnabledInTouchProcessing as the inverse, updated before this property's
                // own notification.
                IsEnabledInTouchProcessing = !value;
                SetProperty(ref _isProcessingTouchEvent, value);
            }
        }

        bool _isVisibleIdPhotoGuide;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible identifier photo guide.
        /// </summary>
        /// <value><c>true</c> if this instance is visible identifier photo guide; otherwise, <c>false</c>.</value>
        public bool IsVisibleIdPhotoGuide
        {
            get { return _isVisibleIdPhotoGuide; }
            set { SetProperty(ref _isVisibleIdPhotoGuide, value); }
        }

        /// <summary>
        /// The helpers at the end of the class set at most one of IsVisibleFitButton and
        /// IsVisibleFillButton to true. Both stay false while fit/fill is disabled.
        /// </summary>
        bool _isVisibleFitButton;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible fit button.
        /// </summary>
        /// <value><c>true</c> if this instance is visible fit button; otherwise, <c>false</c>.</value>
        public bool IsVisibleFitButton
        {
            get { return _isVisibleFitButton; }
            set { SetProperty(ref _isVisibleFitButton, value); }
        }

        bool _isVisibleFillButton;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible fill button.
        /// </summary>
        /// <value><c>true</c> if this instance is visible fill button; otherwise, <c>false</c>.</value>
        public bool IsVisibleFillButton
        {
            get { return _isVisibleFillButton; }
            set { SetProperty(ref _isVisibleFillButton, value); }
        }

        DelegateCommand _rotate90command;
        /// <summary>
        /// Gets the 90° left rotation command.
        /// </summary>
        public DelegateCommand Rotate90Command
        {
            // Each command is created on first access and reused afterwards, so bindings get the
            // same instance.
            get { return _rotate90command ?? (_rotate90command = new DelegateCommand(ExecuteRotate90)); }
        }

        DelegateCommand _resetCommand;
        /// <summary>
        /// Gets the reset adjustment command.
        /// </summary>
        public DelegateCommand ResetCommand
        {
            get { return _resetCommand ?? (_resetCommand = new DelegateCommand(ExecuteReset)); }
        }

        DelegateCommand _doneCommand;
        /// <summary>
        /// Gets the done adjustment command.
        /// </summary>
        public DelegateCommand DoneCommand
        {
            get { return _doneCommand ?? (_doneCommand = new DelegateCommand(ExecuteDone)); }
        }

        DelegateCommand _rotationSliderDragStartedCommand;
        /// <summary>
        /// Gets the slider dragging started command.
        /// </summary>
        public DelegateCommand RotationSliderDragStartedCommand
        {
            // Drag start and end only toggle IsDraggingSlider, which in turn flips
            // IsEnabledInSliderDragging.
            get { return _rotationSliderDragStartedCommand ?? (_rotationSliderDragStartedCommand = new DelegateCommand(() => { IsDraggingSlider = true; })); }
        }

        DelegateCommand _rotationSliderDragCompletedCommand;
        /// <summary>
        /// Gets the slider dragging completed command.
        /// </summary>
        public DelegateCommand RotationSliderDragCompletedCommand
        {
            get { return _rotationSliderDragCompletedCommand ?? (_rotationSliderDragCompletedCommand = new DelegateCommand(() => { IsDraggingSlider = false; })); }
        }

        DelegateCommand _fitImageCommand;
        /// <summary>
        /// Gets the Fit ImageCommand command.
        /// </summary>
        public DelegateCommand FitImageCommand
        {
            get { return _fitImageCommand ?? (_fitImageCommand = new DelegateCommand(ExecuteFitImage)); }
        }

        DelegateCommand _fillImageCommand;
        /// <summary>
        /// Gets the Fill ImageCommand command.
        /// </summary>
        public DelegateCommand FillImageCommand
        {
            get { return _fillImageCommand ?? (_fillImageCommand = new DelegateCommand(ExecuteFillImage)); }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether deselecting all photos by voice interaction needs confirmation.
        /// </summary>
        public override bool VoiceInteractionConfirmDeselectAllPhotos
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether voice interaction uses the layout category from preference.
        /// </summary>
        public override bool VoiceInteractionUseLayoutCategoryFromPreference
        {
            get { return true; }
        }

        #region Fields

        /// <summary>
        /// Scale restored by Reset, and the neutral scale set before fit and fill compute theirs.
        /// </summary>
        private const float DefaultScale = 1.0f;
        /// <summary>
        /// Margins around the clip area before they are multiplied by UIUtils.ScreenScale; 74
        /// applies on tablets, 16 otherwise.
        /// </summary>
        private const float ClipAreaMarginPhone = 16;
        private const float ClipAreaMarginTablet = 74;

        private LayoutPage _page;
        /// <summary>
        /// Index into both _page.ImageForms and LayoutMap.ImageSections. A negative value makes
        /// OnImageAreaSizeChanged and ExecuteDone skip their work.
        /// </summary>
        private int _imageIndex;
        /// <summary>
        /// View units per trim-rectangle unit, set by OnImageAreaSizeChanged. It also converts the
        /// saved translation to screen units.
        /// </summary>
        private double _baseImageRatio = 1.0;
        /// <summary>
        /// TrimmingMatrix scale divided by DefaultMatrix scale, set by OnImageAreaSizeChanged. Fit
        /// and fill multiply their scale by it.
        /// </summary>
        private double _trimmingRatio = 1.0;
        /// <summary>
        /// Receives the TrimmingResultArgs built in ExecuteDone.
        /// </summary>
        private ReflectTrimmingDelegate _reflectDelegate;
        /// <summary>
        /// Stops ExecuteDone from re-entering while its pop is awaited; its finally block clears
        /// it.
        /// </summary>
        private bool _isExecuteDone = false;
        /// <summary>
        /// Passed back under ReinitializeParamIsFirstDisplayKey on every pop, from both OnBack and
        /// ExecuteDone.
        /// </summary>
        private bool _isFirstDisplay = false;
        /// <summary>
        /// False when one side of the image exceeds twice the other. In that case both fit and fill
        /// buttons stay hidden.
        /// </summary>
        private bool _isFitFillButtonEnable = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with both interactions enabled and both fit/fill buttons hidden until the image
        /// area size is known.
        /// </summary>
        public LayoutTrimmingViewModel()
        {
            Title = LocalizeStrings.gl_Trimming_Title;
            IsEnabledInSliderDragging = true;
            IsEnabledInTouchProcessing = true;
            SetFitFillButtonToInvisible();
        }

        ~LayoutTrimmingViewModel()
        {
            BaseImageForm = null;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Initialize model instance.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public override void Initialize(object param)
        {
            base.Initialize(param);

            // Accepts only the five-item tuple: page, section index, result callback, ID-photo
            // guide flag and first-display flag. Any other parameter leaves the previous field
            // values as they were.
            if (param != null && typeof(Tuple<LayoutPage, int, ReflectTrimmingDelegate, bool, bool>).IsAssignableFrom(param.GetType()))
            {
                var value = (Tuple<LayoutPage, int, ReflectTrimmingDelegate, bool, bool>)param;
                _page = value.Item1;
                _imageIndex = value.Item2;
                _reflectDelegate = value.Item3;
                IsVisibleIdPhotoGuide = value.Item4;
                _isFirstDisplay = value.Item5;
            }

            // The buttons stay hidden until OnImageAreaSizeChanged decides from the image's aspect
            // ratio.
            SetFitFillButtonToInvisible();
        }

        /// <summary>
        /// Notifies view appearing.
        /// </summary>
        public override void OnAppearing()
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();

            base.OnAppearing();
        }

        /// <summary>
        /// Notifies prepare pop to previous view model.
        /// </summary>
        /// <param name="param">Parameter.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void OnBack(object param = null, bool animated = true)
        {
            // The incoming param is replaced by a dictionary carrying only the first-display flag,
            // so the previous page is reinitialized the same way as after Done.
            var value = new Dictionary<string, object>
            {
                { ReinitializeParamIsFirstDisplayKey, _isFirstDisplay }
            };
            base.OnBack(value, animated);
        }

        /// <summary>
        /// Notifies back button pressed.
        /// </summary>
        /// <returns>true if back canceled, otherwise false.</returns>
        public override bool? OnBackButtonPressed()
        {
            // Pops through OnBack so the first-display flag is passed back, then reports the press
            // as handled.
            OnBack();

            return true;
        }

        /// <summary>
        /// Gets the original size of the trimming.
        /// </summary>
        /// <returns>The original trimming size.</returns>
        /// <param name="layoutMap">Layout map.</param>
        /// <param name="imageIndex">Image section index.</param>
        public static SizeF GetOriginalTrimmingSize(LayoutMap layoutMap, int imageIndex)
        {
            // The trim rectangle's size gives the aspect ratio that ClipRect keeps on screen.
            return new SizeF(layoutMap.ImageSections[imageIndex].TrimRect.Size);
        }

        /// <summary>
        /// Notifies image area size changed.
        /// </summary>
        /// <param name="imageAreaRect">Image area size.</param>
        public void OnImageAreaSizeChanged(Rectangle imageAreaRect)
        {
            // Opening voice interaction is ignored while the view state is rebuilt, and allowed
            // again at the end of the method.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // Without a page from Initialize, or with a negative index, only the ignore and
            // end-ignore calls run.
            if (_page != null && 0 <= _imageIndex)
            {
                var index = _imageIndex;
                var imageForm = _page.ImageForms[index];

                // Clip area rectangle
                var margin = ClipAreaMarginPhone;
                if (IsTablet)
                {
                    margin = ClipAreaMarginTablet;
                }
                // Example: a phone with screen scale 2 gets a 32-unit margin on every side.
                margin *= UIUtils.ScreenScale();

                var availableSize = new Rectangle(margin, margin, imageAreaRect.Width - (margin * 2), imageAreaRect.Height - (margin * 2));
                var originalTrimmingSize = GetOriginalTrimmingSize(_page.LayoutMap, index);
                var rectRatioWidth = availableSize.Width / originalTrimmingSize.Width;
                var rectRatioHeight = availableSize.Height / originalTrimmingSize.Height;
                // The smaller ratio lets the trim shape fit in both dimensions. Example: a 400x600
                // area with a 16 margin leaves 368x568. A 100x50 trim rect gives ratios 3.68 and
                // 11.36, so fitRatio is 3.68, giving a 368x184 clip placed at (16, 208).
                var fitRatio = Math.Min(rectRatioWidth, rectRatioHeight);
                var clipWidth = originalTrimmingSize.Width * fitRatio;
                var clipHeight = originalTrimmingSize.Height * fitRatio;
                ClipRect = new Rectangle((imageAreaRect.Width - clipWidth) / 2, (imageAreaRect.Height - clipHeight) / 2, clipWidth, clipHeight);
                _baseImageRatio = fitRatio;

                // Image space rectangle
                var baseImageSize = imageForm.DefaultMatrix.MapRect(new RectangleF(0, 0, (float)imageForm.BaseImage.Width, (float)imageForm.BaseImage.Height));
                var imageWidth = baseImageSize.Width * _baseImageRatio;
                var imageHeight = baseImageSize.Height * _baseImageRatio;
                ImageRect = new Rectangle((imageAreaRect.Width - imageWidth) / 2, (imageAreaRect.Height - imageHeight) / 2, imageWidth, imageHeight);

                // Restore value
                Scale = imageForm.Scale;
                Rotation = imageForm.Angle;
                // Scaled by _baseImageRatio to match the on-screen clip size.
                var translateX = (float)(imageForm.Translate.X * _baseImageRatio);
                var translateY = (float)(imageForm.Translate.Y * _baseImageRatio);
                var translate = new PointF(translateX, translateY);
                Translation = translate;

                // Initialize Image
                BaseImageForm = null;
                BaseImageForm = imageForm;

                // Restore skia matrix
                var m = SKMatrix.CreateIdentity();
                // The saved transform is copied element by element into an SKMatrix through
                // AffineMatrix.GetArray.
                var skm = new AffineMatrix(imageForm.TransformMatrix);
                m.Values = skm.GetArray();
                SkiaMatrix = m;

                // Fit and fill are disabled when one side exceeds twice the other. Example:
                // 300x700 gives 600 < 700, so both buttons stay hidden, while 400x700 keeps them.
                if (baseImageSize.Width * 2 < baseImageSize.Height || baseImageSize.Height * 2 < baseImageSize.Width)
                {
                    _isFitFillButtonEnable = false;
                    SetFitFillButtonToInvisible();
                }
                else
                {
                    _isFitFillButtonEnable = true;
                    // The saved state picks the visible button, and any other state falls back to
                    // Fit.
                    switch (imageForm.FitFillButtonState)
                    {
                        case ImageForm.FitFillState.Fit:
                            SetFitButtonToVisible();
                            break;

                        case ImageForm.FitFillState.Fill:
                            SetFillButtonToVisible();
                            break;

                        // Fit or Fill
                        default:
                            SetFitButtonToVisible();
                            break;
                    }
                }

                // Example: a default scale of 0.5 and a trimming scale of 1.0 give a
                // _trimmingRatio of 2, which doubles every fit or fill scale.
                var defaultScale = BaseImageForm.DefaultMatrix.GetMatrixScale();
                var trimmingScale = BaseImageForm.TrimmingMatrix.GetMatrixScale();
                _trimmingRatio = trimmingScale / defaultScale;
            }

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }
        #endregion

        #region Event handler

        /// <summary>
        /// Rotate90 command execute.
        /// </summary>
        private void ExecuteRotate90()
        {
            // Normalizes the angle to 0..359, steps to the next multiple of 90, and maps values
            // above 180 to negative. Example: -30 becomes 330, then 360, then 0; 100 becomes 180;
            // 180 becomes 270, then -90.
            var angle = (int)Math.Floor(this.Rotation < 0 ? 360 + this.Rotation : this.Rotation) % 360;
            angle = ((angle / 90) + 1) * 90;
            this.Rotation = angle > 180 ? angle - 360 : angle;
        }
        /// <summary>
        /// Reset command execute.
        /// </summary>
        private void ExecuteReset()
        {
            // Resets the matrix together with Scale, Rotation and Translation.
            this.Translation = new PointF();
            this.Rotation = 0;
            this.Scale = DefaultScale;
            this.SkiaMatrix = SKMatrix.CreateIdentity();

            // Reset shows the Fit button, as long as _isFitFillButtonEnable allows it.
            SetFitFillButtonVisibleToDefault();
        }

        /// <summary>
        /// Done command execute.
        /// </summary>
        private async void ExecuteDone()
        {
            // A second tap while the pop is awaited returns here without doing anything.
            if (_isExecuteDone) return;

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            _isExecuteDone = true;

            try
            {
                // If another page is already on top, no result is reported. The finally block
                // still clears the guard and ends ignoring voice interaction.
                if (NavigationService.Instance.CurrentPage?.GetType() != typeof(Views.Pages.LayoutTrimmingPage))
                {
                    return;
                }

                if (_page != null && 0 <= _imageIndex)
                {
                    AffineMatrix trimmingMatrix = new AffineMatrix();
                    // Copies the screen transform unchanged, in AffineMatrix element order.
                    trimmingMatrix.SetArray(
                        SkiaMatrix.ScaleX,
                        SkiaMatrix.SkewX,
                        SkiaMatrix.TransX,
                        SkiaMatrix.SkewY,
                        SkiaMatrix.ScaleY,
                        SkiaMatrix.TransY);

                    // The screen displacement of the bitmap center is the difference between the
                    // mapped and the original BitmapRect centers.
                    var bitmapSkiaRect = SkiaMatrix.MapRect(BitmapRect);
                    var bitmapCenterX = BitmapRect.MidX;
                    var skiaCenterX = bitmapSkiaRect.MidX;
                    var centerX = skiaCenterX - bitmapCenterX;
                    var bitmapCenterY = BitmapRect.MidY;
                    var skiaCenterY = bitmapSkiaRect.MidY;
                    var centerY = skiaCenterY - bitmapCenterY;
                    var imageForm = _page.ImageForms[_imageIndex];
                    var @base = new RectangleF(0, 0, imageForm.BaseImage.Width, imageForm.BaseImage.Height);
                    var baseImageSize = imageForm.DefaultMatrix.MapRect(@base);
                    // Converts that displacement from view units to base-image units. Example: a
                    // base image mapped to 3000 wide, shown in a 600-wide BitmapRect, gives 5, so
                    // a 10-unit center shift becomes 50.
                    var dpiRatio = baseImageSize.Width / BitmapRect.Width;
                    var fixCenterX = centerX * dpiRatio;
                    var fixCenterY = centerY * dpiRatio;
                    AffineMatrix centerMatrix = new AffineMatrix();
                    // Keeps the screen transform's scale and skew, with its translation replaced
                    // by the rescaled center shift.
                    centerMatrix.SetArray(
                    //translate correction
                        SkiaMatrix.ScaleX,
                        SkiaMatrix.SkewX,
                        fixCenterX,
                        SkiaMatrix.SkewY,
                        SkiaMatrix.ScaleY,
                        fixCenterY);

                    AffineMatrix resultMatrix = new AffineMatrix(imageForm.DefaultMatrix);
                    // Applies the user's edit after the image's default placement.
                    resultMatrix.PostConcat(centerMatrix);

                    //切り抜きは中心に戻してから行われるので中心ずれが更に起こらないように補正値を足す
                    var translate = Translation;
                    //中心が変わってしまわないかチェック
                    if(translate.Equals(default(PointF)))
                    {
                        // Runs only when the user left no translation. It moves the result back so
                        // the base image center lands where DefaultMatrix puts it, since rotation
                        // or scale alone could otherwise move that point.
                        var baseImage = imageForm.BaseImage;
                        var centerFirst = new PointF(baseImage.Width * 0.5f, baseImage.Height * 0.5f);
                        var firstCenterPoint = imageForm.DefaultMatrix.GetMatrixTranslate(centerFirst);
                        var resultCenterPoint = resultMatrix.GetMatrixTranslate(centerFirst);
                        var correctPoint = new PointF(resultCenterPoint.X - firstCenterPoint.X, resultCenterPoint.Y - firstCenterPoint.Y);
                        if (!correctPoint.Equals(default(PointF)))
                        {
                            resultMatrix.PostTranslate(correctPoint.X * -1, correctPoint.Y * -1);
                            DebugLog.Info(this, $"correction trimming translate (X:{correctPoint.X},Y:{correctPoint.Y})");
                        }
                    }

                    var result = new TrimmingResultArgs
                    {
                        TrimmingMatrix = trimmingMatrix,
                        Matrix = resultMatrix,
                        FitFillButtonState = (IsVisibleFitButton || !IsVisibleFillButton) ? ImageForm.FitFillState.Fit : ImageForm.FitFillState.Fill,
                    };

                    // With no callback the edit is computed but not reported.
                    _reflectDelegate?.Invoke(result);
                }

                var value = new Dictionary<string, object>{
                    { ReinitializeParamIsFirstDisplayKey, _isFirstDisplay }
                };

                // The pop carries the first-display flag just as OnBack does. The image form is
                // released only after the pop completes.
                await PopAsync(value);
                BaseImageForm = null;
            }
            finally
            {
                _isExecuteDone = false;

                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        /// <summary>
        /// Scales the image so the whole bitmap lies inside the clip rectangle at the current
        /// rotation, then shows the Fill button.
        /// </summary>
        private void ExecuteFitImage()
        {
            var clipWidth = ClipRect.Width;
            var clipHeight = ClipRect.Height;
            var skiaWidth = BitmapRect.Width;
            var skiaHeight = BitmapRect.Height;

            // 回転値を渡しておいて中心をリセット・回転値を 0 にしておかないとゴミの無いきっちりのサイズで Fit できない
            var currentRoatate = Rotation;
            // Translation, scale and matrix return to neutral while the rotation value survives
            // the reset.
            Translation = new PointF();
            Rotation = 0;
            Scale = DefaultScale;
            SkiaMatrix = SKMatrix.CreateIdentity();
            Rotation = currentRoatate;

            // rotate後のtransformを反映
            var afterTransformWidth = skiaWidth / clipWidth;
            var afterTransformHeight = skiaHeight / clipHeight;

            // Rounding to 7 decimals lets an angle such as 89.99999999 match the exact 90 case.
            var rotate = Math.Round(Rotation < 0 ? 360 + Rotation : Rotation, 7);
            double fitScale;
            if (rotate.Equals(0) || rotate.Equals(180))
            {
                // 回転なし
                if (afterTransformWidth < afterTransformHeight)
                {
                    // Example: a 200x100 clip and a 200x200 bitmap give ratios 1 and 2, so
                    // fitScale = 100 / (200 / 1) = 0.5 and the square shrinks to the clip height.
                    fitScale = clipHeight / (skiaHeight / afterTransformWidth);
                }
                else
                {
                    fitScale = clipWidth / (skiaWidth / afterTransformHeight);
                }
            }
            else if (rotate.Equals(90) || rotate.Equals(270))
            {
                // 90度左回転
                if (afterTransformWidth < afterTransformHeight)
                {
                    // Quarter turns swap the bitmap's sides against the clip, and the result is
                    // also capped by the clip's own aspect. Example: a 200x100 clip and a 200x200
                    // bitmap give min(200 / 200, 100 / 200) = 0.5.
                    fitScale = Math.Min((clipWidth / (skiaHeight / afterTransformWidth)), clipHeight / clipWidth);
                }
                else
                {
                    fitScale = Math.Min(clipHeight / (skiaWidth / afterTransformHeight), clipWidth / clipHeight);
                }
            }
            else
            {
                // 回転角 45 度を考える
                // 傾ける傾きを計算
                var inclineX = Math.Tan((-Rotation) * UIUtils.RadianDegree);
                // 絶対変位を求める為の傾きを求める(傾きに対して逆数、かつ収束点があれば良いので、下記の条件とする)
                var clibInclineX = Math.Tan((-Rotation + 90) * UIUtils.RadianDegree);
                // 一旦画像に対して何倍かを算出
                var transImageRatio = afterTransformWidth < afterTransformHeight ? skiaWidth / clipWidth : skiaHeight / clipHeight;
                // The clip is rescaled into bitmap units by transImageRatio before the comparison.
                var clipWithTrans = clipWidth * transImageRatio;
                var clipHeightTrans = clipHeight * transImageRatio;
                // 画像の左上から右下に向かう直線を引く際に使う左上・右下の座標
                var baseCoordinate1 = new Point(skiaWidth / 2, skiaHeight / 2);
                var baseCoordinate2 = new Point(skiaWidth / 2, -(skiaHeight / 2));
                // 傾きの絶対値
                var xAbsoluteValue1 = Math.Pow(Math.Pow(inclineX, 2) + 1, 1.0 / 2);
                // 画像左上と右下の世界の原点からの距離（大きい方が大きい画像を包括するのに必要な四角形の一遍のサイズ）
                var orginCoordinateLenth1 = (Math.Abs(inclineX * baseCoordinate1.X - (baseCoordinate1.Y))) / xAbsoluteValue1;
                var orginCoordinateLenth2 = (Math.Abs(inclineX * baseCoordinate2.X - (baseCoordinate2.Y))) / xAbsoluteValue1;
                // 上記それぞれ二倍になるので最大値を２倍にした値が今欲しい値
                var maxCoordinatePoint1 = Math.Max(orginCoordinateLenth1, orginCoordinateLenth2);
                var orginCoordinateLenth1OnBasic = maxCoordinatePoint1 * 2;
                // 傾きの絶対値
                var xAbsoluteValue2 = Math.Pow(Math.Pow(clibInclineX, 2) + 1, 1.0 / 2);
                // 画像左上と右下の世界の原点からの距離（大きい方が大きい画像を包括するのに必要な四角形の一遍のサイズ）
                var orginCoordinateLenth3 = (Math.Abs(clibInclineX * baseCoordinate1.X - (baseCoordinate1.Y)) / xAbsoluteValue2);
                var orginCoordinateLenth4 = (Math.Abs(clibInclineX * baseCoordinate2.X - (baseCoordinate2.Y)) / xAbsoluteValue2);
                // 上記それぞれ二倍になるので最大値を２倍にした値が今欲しい値
                var maxCoordinatePoint2 = Math.Max(orginCoordinateLenth3, orginCoordinateLenth4);
                // Example at 45° with a 200x200 clip and bitmap: slopes −1 and 1 give both extents
                // as 2·141.4 = 282.8, so fitScale = 200 / 282.8 ≈ 0.707, and the rotated square's
                // diagonal fits the clip.
                var orginCoordinateLenth2OnBasic = maxCoordinatePoint2 * 2;
                //  傾きからの見た目を考え幅の比率から見たスケールを取る
                fitScale = Math.Min(clipHeightTrans / orginCoordinateLenth1OnBasic, clipWithTrans / orginCoordinateLenth2OnBasic);
            }

            // Example: a fitScale of 0.5 with a _trimmingRatio of 2 sets Scale to 1.
            Scale = (float)(fitScale * _trimmingRatio);

            // After fitting, the Fill button is shown as the next action.
            SetFillButtonToVisible();
        }

        /// <summary>
        /// Scales the image so the bitmap covers the clip rectangle at the current rotation, then
        /// shows the Fit button.
        /// </summary>
        private void ExecuteFillImage()
        {
            var clipWidth = ClipRect.Width;
            var clipHeight = ClipRect.Height;
            var skiaWidth = BitmapRect.Width;
            var skiaHeight = BitmapRect.Height;

            // 回転値を渡しておいて中心をリセット・回転値を 0 にしておかないとゴミの無いきっちりのサイズで Fit できない
            var currentRoatate = Rotation;
            Translation = new PointF();
            Rotation = 0;
            Scale = DefaultScale;
            SkiaMatrix = SKMatrix.CreateIdentity();
            Rotation = currentRoatate;
            var rotate = Math.Round(Rotation < 0 ? 360 + Rotation : Rotation, 7);
            double fillScale;
            // At 0 or 180 degrees the neutral scale is taken as already covering the clip.
            if (rotate.Equals(0) || rotate.Equals(180))
            {
                // 回転なし
                fillScale = 1;
            }
            else if (rotate.Equals(90) || rotate.Equals(270))
            {
                // 90度左回転
                var afterTransformWidth = skiaWidth / clipWidth;
                var afterTransformHeight = skiaHeight / clipHeight;
                if (afterTransformWidth < afterTransformHeight)
                {
                    // Uses the same expressions as the quarter-turn fit case, but takes the larger
                    // value so the clip stays covered. Example: a 200x100 clip and a 200x200
                    // bitmap give max(1, 0.5) = 1.
                    fillScale = Math.Max(clipWidth / (skiaHeight / afterTransformWidth), clipHeight / clipWidth);
                }
                else
                {
                    fillScale = Math.Max(clipHeight / (skiaWidth / afterTransformHeight), clipWidth / clipHeight);
                }
            }
            else
            {
                // 回転角 45 度を考える
                // 傾ける傾きを計算
                var inclineX = Math.Tan((-Rotation) * UIUtils.RadianDegree);
                // 絶対変位を求める為の傾きを求める(傾きに対して逆数、かつ収束点があれば良いので、下記の条件とする)
                var clibInclineX = Math.Tan((-Rotation + 90) * UIUtils.RadianDegree);
                // 一旦画像に対して何倍かを算出
                var afterTransformWidth = skiaWidth / clipWidth;
                var afterTransformHeight = skiaHeight / clipHeight;
                var transImageRatio = afterTransformWidth < afterTransformHeight ? skiaWidth / clipWidth : skiaHeight / clipHeight;
                // 画像の左上から右下に向かう直線を引く際に使う左上・右下の座標
                var baseCoordinate1 = new Point((clipWidth * transImageRatio) / 2, (clipHeight * transImageRatio) / 2);
                var baseCoordinate2 = new Point((clipWidth * transImageRatio) / 2, -((clipHeight * transImageRatio) / 2));
                // 傾きの絶対値
                var xAbsoluteValue1 = Math.Pow(Math.Pow(inclineX, 2) + 1, 1.0 / 2);
                // 画像左上と右下の世界の原点からの距離（大きい方が大きい画像を包括するのに必要な四角形の一遍のサイズ）
                var orginCoordinateLenth1 = (Math.Abs(inclineX * baseCoordinate1.X - (baseCoordinate1.Y))) / xAbsoluteValue1;
                var orginCoordinateLenth2 = (Math.Abs(inclineX * baseCoordinate2.X - (baseCoordinate2.Y))) / xAbsoluteValue1;
                // 上記それぞれ二倍になるので最大値を２倍にした値が今欲しい値
                var maxCoordinatePoint1 = Math.Max(orginCoordinateLenth1, orginCoordinateLenth2);
                var orginCoordinateLenth1OnBasic = maxCoordinatePoint1 * 2;
                // 傾きの絶対値
                var xAbsoluteValue2 = Math.Pow(Math.Pow(clibInclineX, 2) + 1, 1.0 / 2);
                // 画像左上と右下の世界の原点からの距離（大きい方が大きい画像を包括するのに必要な四角形の一遍のサイズ）
                var orginCoordinateLenth3 = (Math.Abs(clibInclineX * baseCoordinate1.X - (baseCoordinate1.Y)) / xAbsoluteValue2);
                var orginCoordinateLenth4 = (Math.Abs(clibInclineX * baseCoordinate2.X - (baseCoordinate2.Y)) / xAbsoluteValue2);
                // 上記それぞれ二倍になるので最大値を２倍にした値が今欲しい値
                var maxCoordinatePoint2 = Math.Max(orginCoordinateLenth3, orginCoordinateLenth4);
                // Example at 45° with a 200x200 clip and bitmap: both extents are 282.8, so the
                // next line gives fillScale = 282.8 / 200 ≈ 1.414.
                var orginCoordinateLenth2OnBasic = maxCoordinatePoint2 * 2;
                //  傾きからの見た目を考え幅の比率から見たスケールを取る
                fillScale = Math.Max(orginCoordinateLenth1OnBasic / skiaHeight, orginCoordinateLenth2OnBasic / skiaWidth);
            }

            Scale = (float)(fillScale * _trimmingRatio);

            SetFitButtonToVisible();
        }

        private void SetFitFillButtonVisibleToDefault()
        {
            SetFitButtonToVisible();
        }

        private void SetFitFillButtonToInvisible()
        {
            IsVisibleFitButton = false;
            IsVisibleFillButton = false;
        }

        /// <summary>
        /// Does nothing while fit/fill is disabled, so both buttons stay hidden for very long
        /// images; SetFillButtonToVisible follows the same rule.
        /// </summary>
        private void SetFitButtonToVisible()
        {
            if (_isFitFillButtonEnable)
            {
                IsVisibleFitButton = true;
                IsVisibleFillButton = false;
            }
        }

        private void SetFillButtonToVisible()
        {
            if (_isFitFillButtonEnable)
            {
                IsVisibleFitButton = false;
                IsVisibleFillButton = true;
            }
        }

        #endregion

    }
}
