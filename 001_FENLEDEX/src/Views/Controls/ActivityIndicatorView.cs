/*
 * Spins a loader image while IsRunning is true. Setting IsRunning to true, directly or through a
 * binding, stores the value and starts StartAnimation. StartAnimation runs one rotation loop at a
 * time, guarded by _isAnimating. The loop turns the image one full circle per RotateSpeed
 * milliseconds and checks IsRunning again after each turn, so setting it false stops the spin once
 * the current turn ends.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class ActivityIndicatorView : Image
    {
        private const int RotateSpeed = 1000;
        private const string LoaderImage = "img_common_loader.png";

        public static readonly BindableProperty IsRunningProperty =
            BindableProperty.Create(
                nameof(IsRunning),
                typeof(bool),
                typeof(ActivityIndicatorView),
                false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((ActivityIndicatorView)bindableObject).IsRunning = (bool)newValue;
                });

        public bool IsRunning
        {
            get => (bool)GetValue(IsRunningProperty);
            set
            {
                SetValue(IsRunningProperty, value);

                if (value)
                {
                    // Not awaited. StartAnimation returns at once while a loop is already running,
                    // so no second loop starts.
                    StartAnimation();
                }
            }
        }

        public ActivityIndicatorView()
        {
            Source = LoaderImage;
        }

        private bool _isAnimating;

        private async Task StartAnimation()
        {
            if (_isAnimating)
            {
                return;
            }

            _isAnimating = true;
            try
            {
                await RunAnimationLoop();
            }
            finally
            {
                // Cleared in finally so a later IsRunning = true can start a new loop even if the
                // loop ended with an exception.
                _isAnimating = false;
            }
        }

        private async Task RunAnimationLoop()
        {
            while (IsRunning)
            {
                // RotateTo animates from the current Rotation toward 360. After one turn Rotation
                // is 360, and without this reset the next RotateTo(360) would have no distance to
                // cover, so the loop would keep running with nothing visible happening.
                if (Rotation >= 360.0)
                {
                    Rotation = 0.0;
                }

                await this.RotateTo(360, RotateSpeed, Easing.Linear);
            }
        }
    }
}
