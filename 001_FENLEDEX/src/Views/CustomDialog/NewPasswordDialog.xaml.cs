/*
 * Shows a dialog that asks for a new printer password and its confirmation, and returns the choice
 * to the caller through SetResult. Initialize receives the printer type, which picks the title
 * text and the maximum length of both entries and feeds the password check. Every text change
 * re-evaluates CanExecuteOk, so the OK button is enabled only for a valid, matching pair. Pressing
 * Enter in the new-password entry moves focus to the confirmation entry, and Enter there submits
 * only when the pair is valid. OK returns a success result holding the password, while Cancel and
 * the back button return a failure result with no password.
 */
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.Printer.PrinterSpec;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.CustomDialog.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.CustomDialog
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewPasswordDialog : BaseDialog
    {
        /// <summary>
        /// Stays at the enum's default value until Initialize gets a non-null param.
        /// </summary>
        private PrinterTypeConstans.PrinterType _printerType;

        public NewPasswordDialog()
        {
            InitializeComponent();
            // Runs before Initialize, so this first check uses the default printer type.
            OkButton.IsEnabled = CanExecuteOk();
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);

            if (param != null)
            {
                // Unboxing throws InvalidCastException if param is not a PrinterType.
                _printerType = (PrinterTypeConstans.PrinterType)param;
            }

            TitleLabel.Text = TitleLabelText;
            // Both entries share one limit, so the confirmation can always match the new password.
            NewPasswordEntry.MaxLength = QRCodeUtil.PasswordMaxLength(_printerType);
            ConfirmPasswordEntry.MaxLength = QRCodeUtil.PasswordMaxLength(_printerType);
        }


        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            NewPasswordEntry.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            ExecuteCancel();

            // Returning true suppresses the default back navigation and closes the dialog through
            // the cancel result.
            return true;
        }

        /* ========== private methods ========== */

        private string TitleLabelText
        {
            get
            {
                // Any other printer type leaves the title empty.
                switch (this._printerType)
                {
                    case PrinterTypeConstans.PrinterType.WPC10Series:
                        return LocalizeStrings.gl_Change_Password_Description_QX10;
                    case PrinterTypeConstans.PrinterType.WPC20SSeries:
                        return LocalizeStrings.gl_Change_Password_Description_CP2ndG;
                    default:
                        return string.Empty;
                }
            }
        }


        /* ========== イベントハンドラ ========== */

        private void NewPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            OkButton.IsEnabled = CanExecuteOk();
        }

        private void NewPasswordTextCompleted(object sender, System.EventArgs e)
        {
            ConfirmPasswordEntry.Focus();
        }

        private void ConfirmPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            OkButton.IsEnabled = CanExecuteOk();
        }

        private void ConfirmPasswordTextCompleted(object sender, System.EventArgs e)
        {
            // If the pair is not valid, Enter does nothing.
            if (CanExecuteOk())
            {
                ExecuteOk();
            }
        }

        private void OnOkClicked(object sender, System.EventArgs e)
        {
            if (CanExecuteOk())
            {
                ExecuteOk();
            }
        }

        private void OnCancelClicked(object sender, System.EventArgs e)
        {
            ExecuteCancel();
        }

        private bool CanExecuteOk()
        {
            // パスワードが入力可能文字数であり入力可能文字のみであること
            if (QRCodeUtil.CheckPassword(_printerType, NewPasswordEntry.Text) == false)
            {
                return false;
            }

            // 確認用パスワードと一致する
            if (NewPasswordEntry.Text != ConfirmPasswordEntry.Text)
            {
                return false;
            }

            return true;
        }

        private void ExecuteOk()
        {
            SetResult(new NewPasswordResult(true, NewPasswordEntry.Text));
        }

        private void ExecuteCancel()
        {
            // The null password marks a cancel.
            SetResult(new NewPasswordResult(false, null));
        }

    }
}
