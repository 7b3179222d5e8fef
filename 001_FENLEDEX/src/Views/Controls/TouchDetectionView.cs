/*
 * Exposes three commands, each with its own parameter, as bindable properties, and wires a single
 * tap gesture to two of them. When a tap is recognised, the down command runs first and the
 * up-inside command runs right after it, each with its own parameter. The up-outside command and
 * its parameter are held as properties for bindings.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Transparent touch area: runs TouchDownCommand on touch down and TouchUpInsideCommand or
    /// TouchUpOutsideCommand on release. The platform renderer reports the touches; a plain tap
    /// counts as down followed by up inside.
    /// </summary>
    public class TouchDetectionView : ContentView
    {
        public static readonly BindableProperty TouchDownCommandProperty =
            BindableProperty.Create(nameof(TouchDownCommand), typeof(ICommand), typeof(TouchDetectionView), null);

        /// <summary>
        /// Parameters default to null and are passed to Execute as they stand; they are read at the
        /// moment of the tap, so a later binding change applies to the next tap.
        /// </summary>
        public static readonly BindableProperty TouchDownCommandParameterProperty =
            BindableProperty.Create(nameof(TouchDownCommandParameter), typeof(object), typeof(TouchDetectionView), null);

        public static readonly BindableProperty TouchUpInsideCommandProperty =
            BindableProperty.Create(nameof(TouchUpInsideCommand), typeof(ICommand), typeof(TouchDetectionView), null);

        public static readonly BindableProperty TouchUpInsideCommandParameterProperty =
            BindableProperty.Create(nameof(TouchUpInsideCommandParameter), typeof(object), typeof(TouchDetectionView), null);

        public static readonly BindableProperty TouchUpOutsideCommandProperty =
            BindableProperty.Create(nameof(TouchUpOutsideCommand), typeof(ICommand), typeof(TouchDetectionView), null);

        public static readonly BindableProperty TouchUpOutsideCommandParameterProperty =
            BindableProperty.Create(nameof(TouchUpOutsideCommandParameter), typeof(object), typeof(TouchDetectionView), null);

        public ICommand TouchDownCommand
        {
            get { return (ICommand)GetValue(TouchDownCommandProperty); }
            set { SetValue(TouchDownCommandProperty, value); }
        }

        public object TouchDownCommandParameter
        {
            get { return GetValue(TouchDownCommandParameterProperty); }
            set { SetValue(TouchDownCommandParameterProperty, value); }
        }

        public ICommand TouchUpInsideCommand
        {
            get { return (ICommand)GetValue(TouchUpInsideCommandProperty); }
            set { SetValue(TouchUpInsideCommandProperty, value); }
        }

        public object TouchUpInsideCommandParameter
        {
            get { return GetValue(TouchUpInsideCommandParameterProperty); }
            set { SetValue(TouchUpInsideCommandParameterProperty, value); }
        }

        public ICommand TouchUpOutsideCommand
        {
            get { return (ICommand)GetValue(TouchUpOutsideCommandProperty); }
            set { SetValue(TouchUpOutsideCommandProperty, value); }
        }

        public object TouchUpOutsideCommandParameter
        {
            get { return GetValue(TouchUpOutsideCommandParameterProperty); }
            set { SetValue(TouchUpOutsideCommandParameterProperty, value); }
        }

        public TouchDetectionView()
        {
            // The tap recogniser is the only gesture the constructor adds, so a touch that is not
            // recognised as a tap runs neither command from this handler.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // Each command is null-checked, so an unbound one is skipped while the other still
                // runs; Execute is called without asking CanExecute first, so a bound command runs
                // on every tap whatever CanExecute would return.
                TouchDownCommand?.Execute(TouchDownCommandParameter);
                TouchUpInsideCommand?.Execute(TouchUpInsideCommandParameter);
            };
            GestureRecognizers.Add(tap);
        }
    }
}
