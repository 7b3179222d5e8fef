/*
 * Shows a blocking progress popup in one of four layouts, chosen by the enum passed to the
 * constructor. The constructor hides every frame, shows the one that matches the type, and then
 * sends the message to that layout's label. Tapping cancel shows a canceling message, disables the
 * button and calls the supplied delegate.
 */
using System;
using FENLEDEX.Views.CustomDialog.Base;
using FENLEDEX.Resources.Localize;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.CustomDialog
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressDialog : BaseDialog
    {
        public enum ProgressDialogType
        {
            Normal,
            Message,
            MessageAndCancel,
            MaskOnly,
        }

        public ProgressDialog(ProgressDialogType progressDialogType, string message = null, Action cancelDelegate = null)
        {
            InitializeComponent();

            CancelDelegate = cancelDelegate;
            DisplayProgressType = progressDialogType;

            // Every frame is hidden first so that only the one picked below is visible. An enum
            // value outside the four cases leaves no frame shown.
            MaskOnlyFrame.IsVisible = false;
            NormalFrame.IsVisible = false;
            MessageFrame.IsVisible = false;
            MessageAndCancelFrame.IsVisible = false;

            switch (progressDialogType)
            {
                case ProgressDialogType.Normal:
                    NormalFrame.IsVisible = true;
                    break;
                case ProgressDialogType.Message:
                    MessageFrame.IsVisible = true;
                    break;
                case ProgressDialogType.MessageAndCancel:
                    MessageAndCancelFrame.IsVisible = true;
                    break;
                case ProgressDialogType.MaskOnly:
                    MaskOnlyFrame.IsVisible = true;
                    break;
            }

            // This call must come after DisplayProgressType is set, because SetDisplayMessage
            // picks the label from it. For Normal and MaskOnly the message is dropped.
            SetDisplayMessage(message);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the dialog can only be closed
            // from code.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        ProgressDialogType DisplayProgressType { get; set; }

        Action CancelDelegate { get; set; }

        void OnCancelClicked(object sender, EventArgs e)
        {
            SetDisplayMessage(LocalizeStrings.ms_Canceling);
            // Disabling the button stops further taps from calling the delegate again. With a null
            // delegate, only the text changes.
            CancelButton.IsEnabled = false;
            CancelDelegate?.Invoke();
        }

        void SetDisplayMessage(string message)
        {
            switch (DisplayProgressType)
            {
                case ProgressDialogType.Normal:
                case ProgressDialogType.MaskOnly:
                    break;
                case ProgressDialogType.Message:
                    MessageLabel1.Text = message;
                    break;
                case ProgressDialogType.MessageAndCancel:
                    MessageLabel2.Text = message;
                    break;
            }
        }
    }
}
