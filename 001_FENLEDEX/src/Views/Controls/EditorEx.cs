/*
 * Forwards each TextChanged event's new text to a bindable ICommand. CanExecute is checked with
 * the same text first.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Editor that also runs TextChangedCommand with the new text on every change.
    /// </summary>
    public class EditorEx : Editor
    {
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(EditorEx), null);

        public ICommand TextChangedCommand
        {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set { SetValue(TextChangedCommandProperty, value); }
        }

        public EditorEx()
        {
            TextChanged += (sender, e) =>
            {
                // Comparing the null-conditional result with true skips the call both when no
                // command is bound and when CanExecute refuses the text.
                if (TextChangedCommand?.CanExecute(e.NewTextValue) == true)
                {
                    TextChangedCommand.Execute(e.NewTextValue);
                }
            };
        }
    }
}
