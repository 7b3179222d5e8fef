/*
 * Turns ListView selection into a command call. Each non-null selected item is handed to Command,
 * and then the list's SelectedItem is reset so the same row can fire again.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Behavior
{
    /// <summary>
    /// Runs Command with the tapped item of a list and clears the selection, so the same row can
    /// be tapped again.
    /// </summary>
    public class SelectedItemBehavior : BaseBindingBehavior<ListView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectedItemBehavior), null);

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemSelected -= OnItemSelected;
            base.OnDetachingFrom(bindable);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem below raises ItemSelected again with null, and this return
            // keeps that second event away from the command.
            if (e.SelectedItem == null)
            {
                return;
            }
            // The selection is cleared afterwards whether or not the command exists or accepts the
            // item.
            if (Command?.CanExecute(e.SelectedItem) == true)
            {
                Command.Execute(e.SelectedItem);
            }
            ((ListView)sender).SelectedItem = null;
        }
    }
}
