/*
 * Links a photo color-adjust page to PhotoAdjustView: three sliders edit the brightness, contrast
 * and saturation held in its ColorAdjustSettings, and size changes of the image area go to the
 * view model. OnAppearing first loads the sliders from the current settings and only then attaches
 * the ValueChanged handlers, so the load does not write back. Drag start and completion events set
 * a flag that OnValueChanged uses to pick how a change is written.
 */
using System;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPhotoAdjustPage : BasePage, INavigationView<LayoutPhotoAdjustViewModel>
    {
        /// <summary>
        /// Set by DragStarted and cleared by DragCompleted. While true, OnValueChanged replaces the
        /// whole settings object; otherwise it sets one property on the existing object.
        /// </summary>
        private bool isDragging;

        public LayoutPhotoAdjustPage()
        {
            InitializeComponent();
        }

        private void OnImageAreaSizeChanged(object sender, EventArgs e)
        {
            // The view model call is skipped when ViewModel is not a LayoutPhotoAdjustViewModel.
            var bounds = (sender as View).Bounds;
            
            (ViewModel as LayoutPhotoAdjustViewModel)?.OnImageAreaSizeChanged(bounds);
        }

        protected override void OnAppearing()
        {
            // No handlers are attached yet, so these three assignments do not reach
            // OnValueChanged.
            brightnessSlider.Value = (double)PhotoAdjustView.ColorAdjustSettings.Luminanse;
            contrastSlider.Value = (double)PhotoAdjustView.ColorAdjustSettings.Contrast;
            saturationSlider.Value = (double)PhotoAdjustView.ColorAdjustSettings.Saturation;

            base.OnAppearing();

            // Add event handler after setting
            brightnessSlider.ValueChanged += OnValueChanged;
            contrastSlider.ValueChanged += OnValueChanged;
            saturationSlider.ValueChanged += OnValueChanged;
        }

        private void DragStarted(object sender, EventArgs eventArgs)
        {
            isDragging = true;
        }

        private void DragCompleted(object sender, EventArgs eventArgs)
        {
            isDragging = false;
        }

        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            var step = 1.0;
            // With a step of 1.0 the value is rounded to a whole number, so 42.6 becomes 43.
            // Math.Round rounds halves to even, so 42.5 becomes 42.
            var stepedValue = Math.Round((double) (args.NewValue / step)) * step;
            // This copy supplies the stored value for the comparison below. While dragging, it
            // also becomes the replacement object.
            var tempUniformAdjust = new Library.ColorAdjust.ColorAdjustSettings(PhotoAdjustView.ColorAdjustSettings);
            if (sender == brightnessSlider)
            {
                // Writing the rounded value back snaps the slider. When that value differs, it can
                // raise ValueChanged again with a whole value.
                brightnessSlider.Value = stepedValue;
                // After rounding, the remainder test holds, so a write depends only on a change. A
                // stored 43 with a new 43 writes nothing.
                if (Math.Abs((double) (stepedValue % 1)) < Double.Epsilon &&
                    tempUniformAdjust.Luminanse != (int) stepedValue)
                {
                    // Bind with Slider >> xaml source should change the setting after dragging.
                    if (isDragging)
                    {
                        tempUniformAdjust.Luminanse = (int) stepedValue;
                        // The copy carries the new luminance and replaces the settings object on
                        // PhotoAdjustView.
                        PhotoAdjustView.ColorAdjustSettings = tempUniformAdjust;
                    }

                    // Manual Setting >> source/target will change simultaneously by deleting circular setting.
                    else
                    {
                        // Here the existing settings object is changed in place and is not
                        // replaced.
                        PhotoAdjustView.ColorAdjustSettings.Luminanse = (int) stepedValue;
                    }
                }
            }
            else if (sender == contrastSlider)
            {
                // Same rounding, comparison and write choice as brightness, applied to contrast.
                contrastSlider.Value = stepedValue;
                if (Math.Abs((double) (stepedValue % 1)) < Double.Epsilon &&
                    tempUniformAdjust.Contrast != (int) stepedValue)
                {
                    // Bind with Slider >> source/target change simultaneously by deleting circular setting.
                    if (isDragging)
                    {
                        tempUniformAdjust.Contrast = (int) stepedValue;
                        PhotoAdjustView.ColorAdjustSettings = tempUniformAdjust;
                    }

                    // Manual Setting >> source/target will change simultaneously by deleting circular setting.
                    else
                    {
                        PhotoAdjustView.ColorAdjustSettings.Contrast = (int) stepedValue;
                    }
                }
            }
            else if (sender == saturationSlider)
            {
                // Same rounding, comparison and write choice as brightness, applied to saturation.
                saturationSlider.Value = stepedValue;
                if (Math.Abs((double) (stepedValue % 1)) < Double.Epsilon &&
                    tempUniformAdjust.Saturation != (int) stepedValue)
                {
                    // Bind with Slider >> source/target change simultaneously by deleting circular setting.
                    if (isDragging)
                    {
                        tempUniformAdjust.Saturation = (int) stepedValue;
                        PhotoAdjustView.ColorAdjustSettings = tempUniformAdjust;
                    }

                    // Manual Setting >> source/target will change simultaneously by deleting circular setting.
                    else
                    {
                        PhotoAdjustView.ColorAdjustSettings.Saturation = (int) stepedValue;
                    }
                }
            }
        }
    }
}
