// Stand-in for Xamarin.Forms.Platform.Android's PopupManager: Page.DisplayAlert, DisplayActionSheet and
// DisplayPromptAsync send MessagingCenter messages; the activity shows each as an AlertDialog on the main
// thread and completes the page's Task with the button tapped (a cancelled dialog answers as Cancel does).
using Android;
using Android.App;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal static class PopupManager
    {
        public static void Subscribe(Activity activity)
        {
            // Each subscribed activity shows every page's alert, action sheet and prompt here.
            // Xamarin.Forms first checks that the sending page belongs to the activity's context
            // and ignores the message otherwise.
            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, arguments) => Show(() =>
            {
                var builder = new AlertDialog.Builder(activity).SetTitle(arguments.Title).SetMessage(arguments.Message);
                if (arguments.Accept != null)
                {
                    builder.SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(true));
                }
                builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(false));
                var dialog = builder.Create();
                dialog.CancelEvent += (s, e) => arguments.SetResult(false);
                dialog.Show();
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, arguments) => Show(() =>
            {
                var items = System.Linq.Enumerable.ToArray(arguments.Buttons ?? new string[0]);
                var builder = new AlertDialog.Builder(activity).SetTitle(arguments.Title).SetItems(items, (s, e) => arguments.SetResult(items[e.Which]));
                if (arguments.Cancel != null)
                {
                    builder.SetPositiveButton(arguments.Cancel, (s, e) => arguments.SetResult(arguments.Cancel));
                }
                if (arguments.Destruction != null)
                {
                    builder.SetNegativeButton(arguments.Destruction, (s, e) => arguments.SetResult(arguments.Destruction));
                }
                var dialog = builder.Create();
                dialog.CancelEvent += (s, e) => arguments.SetResult(null);
                dialog.Show();
            }));
            MessagingCenter.Subscribe<Page, PromptArguments>(activity, Page.PromptSignalName, (page, arguments) => Show(() =>
            {
                // This stub ignores the prompt's placeholder, maximum length and keyboard, while
                // Xamarin.Forms applies them to the text field.
                var editText = new EditText(activity) { Text = arguments.InitialValue ?? string.Empty };
                var frame = new FrameLayout(activity);
                frame.AddView(editText);
                var dialog = new AlertDialog.Builder(activity).SetTitle(arguments.Title).SetMessage(arguments.Message).SetView(frame)
                    .SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(editText.Text))
                    .SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(null))
                    .Create();
                dialog.CancelEvent += (s, e) => arguments.SetResult(null);
                dialog.Show();
            }));
        }

        public static void Unsubscribe(Activity activity)
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(activity, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(activity, Page.PromptSignalName);
        }

        private static void Show(System.Action show)
        {
            if (MainThread.IsCurrent)
            {
                show();
            }
            else
            {
                MainThread.Post(show, 0, null);
            }
        }
    }
}
