/*
 * Holds swipe settings as bindable properties: an enable flag that starts true and two commands
 * that start null. Nothing in the class reads these values or detects gestures. It only stores
 * them for bindings to set and read.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Container that runs LeftSwipeCommand or RightSwipeCommand when a horizontal swipe over it
    /// ends; the platform renderer detects the swipe.
    /// </summary>
    public class SwipeDetectionView : ContentView
    {
        /// <summary>
        /// Defaults to true, so swiping counts as enabled until a binding or setter turns it off.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(SwipeDetectionView), true);

        public static readonly BindableProperty LeftSwipeCommandProperty =
            BindableProperty.Create(nameof(LeftSwipeCommand), typeof(ICommand), typeof(SwipeDetectionView), null);

        public static readonly BindableProperty RightSwipeCommandProperty =
            BindableProperty.Create(nameof(RightSwipeCommand), typeof(ICommand), typeof(SwipeDetectionView), null);

        public bool IsSwipeEnabled
        {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }

        public ICommand LeftSwipeCommand
        {
            get { return (ICommand)GetValue(LeftSwipeCommandProperty); }
            set { SetValue(LeftSwipeCommandProperty, value); }
        }

        public ICommand RightSwipeCommand
        {
            get { return (ICommand)GetValue(RightSwipeCommandProperty); }
            set { SetValue(RightSwipeCommandProperty, value); }
        }
    }
}
