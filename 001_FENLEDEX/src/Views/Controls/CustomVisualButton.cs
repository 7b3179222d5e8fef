/*
 * Builds a tappable button from a Frame whose content, border and background come from
 * ButtonVisual, BorderColor and SurfaceColor through property-changed callbacks. A tap gesture on
 * the whole view runs Command with CommandParameter when the view is enabled and the command
 * allows it. IsPressed is raised only for the duration of that call.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Button drawn from any view (ButtonVisual) on a surface with a border. IsPressed is true
    /// while a tap is being handled, so styles and triggers can show the pressed look.
    /// </summary>
    public class CustomVisualButton : ContentView
    {
        /// <summary>
        /// These callbacks write into _frame, which the constructor creates first. They fire only
        /// on a change, so defaults such as Color.Default are never pushed, and the frame stays
        /// transparent until SurfaceColor is set.
        /// </summary>
        public static readonly BindableProperty ButtonVisualProperty =
            BindableProperty.Create(nameof(ButtonVisual), typeof(View), typeof(CustomVisualButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomVisualButton)bindable)._frame.Content = (View)newValue);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomVisualButton), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomVisualButton), null);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomVisualButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomVisualButton)bindable)._frame.BorderColor = (Color)newValue);

        public static readonly BindableProperty SurfaceColorProperty =
            BindableProperty.Create(nameof(SurfaceColor), typeof(Color), typeof(CustomVisualButton), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomVisualButton)bindable)._frame.BackgroundColor = (Color)newValue);

        public static readonly BindableProperty IsPressedProperty =
            BindableProperty.Create(nameof(IsPressed), typeof(bool), typeof(CustomVisualButton), false);

        /// <summary>
        /// The single Frame that holds the visual; it becomes Content in the constructor and is
        /// never replaced.
        /// </summary>
        private readonly Frame _frame;

        public View ButtonVisual
        {
            get { return (View)GetValue(ButtonVisualProperty); }
            set { SetValue(ButtonVisualProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color SurfaceColor
        {
            get { return (Color)GetValue(SurfaceColorProperty); }
            set { SetValue(SurfaceColorProperty, value); }
        }

        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        public CustomVisualButton()
        {
            _frame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                CornerRadius = 4,
                BackgroundColor = Color.Transparent
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTapped;
            GestureRecognizers.Add(tap);
            Content = _frame;
        }

        private void OnTapped(object sender, System.EventArgs e)
        {
            // A disabled button ignores taps entirely, so neither IsPressed nor the command is
            // touched.
            if (!IsEnabled)
            {
                return;
            }
            // IsPressed is true only while Execute runs. A command that starts asynchronous work
            // and returns drops the flag back as soon as Execute returns.
            IsPressed = true;
            try
            {
                if (Command?.CanExecute(CommandParameter) == true)
                {
                    Command.Execute(CommandParameter);
                }
            }
            finally
            {
                // The finally block resets the flag even when the command throws, so the button
                // cannot stay in its pressed state.
                IsPressed = false;
            }
        }
    }
}
