/*
 * Shows a preview of one grid item over the grid and forwards its button taps to bound commands.
 * Setting PreviewSource drives it: an item with no image hides the view, and an item with a new
 * image starts a lazy stream load, shows the busy indicator and fills in the check mark, the
 * buttons and an optional pixel-size label. The image control's finish, success and error handlers
 * complete the sequence. They stop the indicator, clear IsProcessing, enable the buttons or show
 * the error image. While a preview is shown the navigation bar buttons are hidden, and a source
 * without an image shows them again.
 */
using System;
using System.IO;
using System.Windows.Input;
using FFImageLoading.Forms;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.GridView
{
    public partial class PreviewView : ContentView
    {
        /// <summary>
        /// Two-way source of the preview; every visible state of the view is rebuilt from it in
        /// OnPreviewSourcePropertyChanged.
        /// </summary>
        public static readonly BindableProperty PreviewSourceProperty =
            BindableProperty.Create("PreviewSource", typeof(GridPreviewInfo), typeof(PreviewView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnPreviewSourcePropertyChanged);

        public static readonly BindableProperty CancelTappedProperty =
            BindableProperty.Create("CancelTappedCommand", typeof(ICommand), typeof(PreviewView), defaultBindingMode:
                BindingMode.OneWay);

        public static readonly BindableProperty ActionTappedProperty =
            BindableProperty.Create("ActionTappedCommand", typeof(ICommand), typeof(PreviewView), defaultBindingMode:
                BindingMode.OneWay);

        public static readonly BindableProperty CheckMarkTappedProperty =
            BindableProperty.Create("CheckMarkTappedCommand", typeof(ICommand), typeof(PreviewView),
                defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty IsProcessingProperty = BindableProperty.Create("IsProcessing",
            typeof(bool),
            typeof(PreviewView), false, BindingMode.TwoWay);

        /// <summary>
        /// The change callback routes a bound value through the CLR setter so the check mark
        /// opacities follow bindings too; the setter's SetValue of an equal value raises no further
        /// change, so this does not recurse.
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(bool),
            typeof(PreviewView), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => { ((PreviewView) bindable).Selected = (bool) newValue; });

        /// <summary>
        /// Async void. Failures inside the try are only logged, and the caller that set
        /// PreviewSource sees none of them.
        /// </summary>
        private async static void OnPreviewSourcePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            if (!(bindable is PreviewView previewView)) return;
            var targetImage = (newValue as GridPreviewInfo)?.Image;
            if (targetImage == null)
            {
                previewView.IsVisible = false;
                previewView.ErrorImage.IsVisible = false;
                previewView.PreviewCachedImage.Source = null;
                NavigationService.Instance.BarButtonVisible = true; 
                return;
            }

            // Setting another source for the same image Id keeps the current preview, check mark
            // and button state untouched.
            if ((oldValue as GridPreviewInfo)?.Image?.Id == targetImage.Id) return;

            try
            {
                previewView.IsProcessing = true;
                previewView.PreviewIndicator.IsRunning = true;
                previewView.PreviewIndicator.IsVisible = true;
                previewView.PreviewCachedImage.Source = null;
                previewView.ErrorImage.IsVisible = false;

                // FromStream only stores the factory, so the stream below is opened when the image
                // control loads the source. The view's Width and Height are also read at that
                // moment.
                var imageSource = await new AsyncTaskUtils<ImageSource>().RunTaskAsync(token =>
                {
                    return ImageSource.FromStream(() =>
                    {
                        Stream stream = null;
                        try
                        {
                            // Sizes are truncated to whole pixels, so a 375.5 by 600 view asks for
                            // a 375 by 600 thumbnail.
                            var size = new System.Drawing.Size((int) previewView.Width, (int)previewView.Height);
                            // Targets of any other type leave the stream null.
                            if (targetImage is IPhoto photo)
                            {
                                stream = photo.LoadThumbnailPreview(size);
                            }
                            else if (targetImage is HistoryImage historyImage)
                            {
                                stream = historyImage.LoadPreviewImage();
                            }
                        }
                        catch (Exception e)
                        {
                            DebugLog.Error(null, e);
                            // The exception is logged and rethrown, so the failure is not turned
                            // into an empty stream here.
                            throw;
                        }
                        return stream;
                    });
                });
                previewView.PreviewCachedImage.Source = imageSource;
                
                // The check mark images are made visible only when the item carries a checked
                // status. Otherwise they keep whatever visibility they already had.
                if (newValue is GridPreviewInfo grid && grid.CheckedStatus != null)
                {
                    previewView.Selected = grid.CheckedStatus.Value;
                    previewView.PreviewCheckMarkImageOn.IsVisible = true;
                    previewView.PreviewCheckMarkImageOff.IsVisible = true;
                }

                // A null text leaves the button's earlier text and visibility as they were; it
                // does not hide the button.
                if ((newValue as GridPreviewInfo)?.CancelText != null)
                {
                    previewView.PreviewCancelButton.Text =
                        (newValue as GridPreviewInfo)?.CancelText;
                    previewView.PreviewCancelButton.IsVisible = true;
                }

                if ((newValue as GridPreviewInfo)?.ActionText != null)
                {
                    previewView.PreviewActionButton.Text =
                        (newValue as GridPreviewInfo)?.ActionText;
                    previewView.PreviewActionButton.IsVisible = true;
                }

                // Both buttons stay disabled until the image control reports back. Cancel is
                // re-enabled when loading finishes, and Action only when it succeeds.
                previewView.PreviewCancelButton.IsEnabled = false;
                previewView.PreviewActionButton.IsEnabled = false;
                
                if (previewView.IsDisplayPixelLabel)
                {
                    var width = targetImage.Width;
                    var height = targetImage.Height;
                    // A 90 or 270 degree EXIF rotation swaps the reported sides, so a 4000 by 3000
                    // image with a 90 degree orientation is labelled 3000 by 4000.
                    if (ExifOrientationUtils.RotateAngle(targetImage.Orientation) % 180 != 0)
                    {
                        width = targetImage.Height;
                        height = targetImage.Width;
                    }

                    previewView.PreviewPixelLabel.Text = string.Format(LocalizeStrings.gl_SelectPhoto_Image_Size, width,
                        height);
                }

                // Assigned on every new image, so clearing IsDisplayPixelLabel hides a label left
                // from an earlier preview.
                previewView.PreviewPixelLabel.IsVisible = previewView.IsDisplayPixelLabel;
                previewView.IsVisible = true;
                // This is undone only when a source without an image is set.
                NavigationService.Instance.BarButtonVisible = false;
            }
            catch (Exception e)
            {
                // Errors end up here after some state may already be set, such as IsProcessing and
                // the running indicator.
                DebugLog.Error(null, e);
            }

        }

        public GridPreviewInfo PreviewSource
        {
            get { return (GridPreviewInfo) GetValue(PreviewSourceProperty); }
            set { SetValue(PreviewSourceProperty, value); }
        }
        
        public ICommand CancelTapped
        {
            get { return (ICommand) GetValue(CancelTappedProperty); }
            set { SetValue(CancelTappedProperty, value); }
        }
        
        public ICommand ActionTapped
        {
            get { return (ICommand) GetValue(ActionTappedProperty); }
            set { SetValue(ActionTappedProperty, value); }
        }
        
        public ICommand CheckMarkTapped
        {
            get { return (ICommand) GetValue(CheckMarkTappedProperty); }
            set { SetValue(CheckMarkTappedProperty, value); }
        }

        public bool IsProcessing
        {
            get { return (bool)GetValue(IsProcessingProperty); }
            set { SetValue(IsProcessingProperty, value); }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set
            {
                SetValue(SelectedProperty, value);
                if (value)
                {
                    PreviewCheckMarkImageOn.Opacity = 1;
                    PreviewCheckMarkImageOff.Opacity = 0;
                }
                else
                {
                    PreviewCheckMarkImageOn.Opacity = 0;
                    PreviewCheckMarkImageOff.Opacity = 1;
                }
            }
        }
        /// <summary>
        /// Plain property, not bindable. It is read only while a new source is applied, so it must
        /// be set before PreviewSource to affect the label.
        /// </summary>
        public bool IsDisplayPixelLabel
        {
            get;
            set;
        }

        public PreviewView()
        {
            DebugLog.Verbose(this, "Called Constructor");
            this.InitializeComponent();
        }

        ~PreviewView()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }

        /// <summary>
        /// Runs once loading ends, whatever the outcome. It enables only Cancel, so a failed load
        /// can still be dismissed.
        /// </summary>
        private void OnFinishPreviewCachedImage(object sender, CachedImageEvents.FinishEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PreviewCancelButton.IsEnabled = true;

                PreviewIndicator.IsRunning = false;
                PreviewIndicator.IsVisible = false;
                IsProcessing = false;
            });
        }

        /// <summary>
        /// Action is enabled only after a successful load, so it is never run on a preview that
        /// failed.
        /// </summary>
        private void OnSuccessPreviewCachedImage(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { PreviewActionButton.IsEnabled = true; });
        }

        /// <summary>
        /// The error image is hidden again each time a new image starts loading.
        /// </summary>
        private void OnErrorPreviewCachedImage(object sender, CachedImageEvents.ErrorEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { ErrorImage.IsVisible = true; });
        }

        private void InvokeCancelTappedEvent(object sender, EventArgs e)
        {
            // With no command bound, the null-coalescing test gives false and the tap does
            // nothing. Cancel takes no parameter.
            if (CancelTapped?.CanExecute(null) ?? false)
            {
                CancelTapped?.Execute(null);
            }
        }

        private void InvokeActionTappedEvent(object sender, EventArgs e)
        {
            // The previewed image is the command parameter and may be null when the source has no
            // image.
            var value = PreviewSource?.Image;
            if (ActionTapped?.CanExecute(value) ?? false)
            {
                ActionTapped?.Execute(value);
            }
        }

        private void InvokeCheckMarkTappedEvent(object sender, EventArgs e)
        {
            // Check mark taps also pass the image. The Selected state itself changes only through
            // the binding or a new source.
            var value = PreviewSource?.Image;
            if (CheckMarkTapped?.CanExecute(value) ?? false)
            {
                CheckMarkTapped?.Execute(value);
            }
        }
    }
}
