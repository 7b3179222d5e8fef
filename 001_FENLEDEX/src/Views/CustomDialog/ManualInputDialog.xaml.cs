/*
 * Collects a printer ID and, where needed, a password typed in by hand, checks them against the
 * rules for the given printer type, and returns the outcome as a ManualInputResult. Initialize
 * receives the printer type, which sets the title, the placeholder, the length limits, whether the
 * password checkbox or the security-type choice is shown, and the checks in CanExecuteOk. Every
 * text change or checkbox tap recomputes whether OK is enabled. The OK button or Enter in either
 * field submits only when validation passes, while Cancel and Back report a negative result
 * through SetResult. One tap recognizer is created in the constructor and is attached to the
 * checkbox label and image only while the dialog is on screen.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Library.Constants;
using FENLEDEX.Views.CustomDialog.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.CustomDialog
{
    /// <summary>
    /// 手動入力ダイアログ.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualInputDialog : BaseDialog
    {
        /// <summary>
        /// プリンタタイプ情報.
        /// </summary>
        private PrinterTypeConstans.PrinterType _printerType;

        /// <summary>
        /// パスワード変更用タップ.
        /// </summary>
        private TapGestureRecognizer _changedPasswordTap;

        /// <summary>
        /// パスワード変更フラグ.
        /// </summary>
        private bool _isChangedPassword;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public ManualInputDialog()
        {
            InitializeComponent();

            // Assigning the property rather than the field also shows the unticked image and
            // disables PasswordEntry. OK stays disabled until a text change or tap recomputes it.
            IsChangedPassword = false;
            OkButton.IsEnabled = false;

            // ID入力フォーム
            IdEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            // パスワード関連
            _changedPasswordTap = new TapGestureRecognizer();
            // The handler is hooked up once here. The recognizer is only added to the checkbox
            // views in OnAppearing and removed in OnDisappearing.
            _changedPasswordTap.Tapped += OnSwitchChangedPasswordTapped;
            ChangedPasswordCheckImage.Source = ImageSource.FromFile("ic_common_checkbox_off.png");
        }

        /// <summary>
        /// デストラクタ.
        /// </summary>
        ~ManualInputDialog()
        {
            // The finalizer unhooks the handler that the constructor added.
            _changedPasswordTap.Tapped -= OnSwitchChangedPasswordTapped;
            _changedPasswordTap = null;
        }

        /// <summary>
        /// ダイアログ初期化.
        /// </summary>
        /// <param name="param">パラメータ(プリンタタイプ情報).</param>
        public override void Initialize(object param)
        {
            base.Initialize(param);

            // With a null param, _printerType keeps its current value, which is the enum default
            // on the first call. A param that is not a boxed PrinterType makes the cast throw.
            if (param != null)
            {
                _printerType = (PrinterTypeConstans.PrinterType)param;
            }

            TitleLabel.Text = TitleLabelText;
            IdEntry.Placeholder = IdEntryPlaceholderText;

            // This runs after the constructor, so it overrides the disabled state set there. For
            // QX10 the checkbox is shown and the password stays disabled until it is ticked. For
            // every other type the checkbox is hidden and the password field is enabled from the
            // start.
            ChangedPasswordCheckArea.IsVisible = !HasInputPasswordAlways;
            PasswordEntry.IsEnabled = HasInputPasswordAlways;

            // The WPA3 choice is only visible for CP2ndGeneration. IsUseWPA3 is still read from
            // the hidden radio button for other types when the result is built.
            SecurityTypeSelectionArea.IsVisible = _printerType == PrinterTypeConstans.PrinterType.CP2ndGeneration;

            // Both limits come from QRCodeUtil per printer type, the same helper that later
            // validates the text in CanExecuteOk.
            IdEntry.MaxLength = Models.Printer.PrinterSpec.QRCodeUtil.IdMaxLength(_printerType);
            PasswordEntry.MaxLength = Models.Printer.PrinterSpec.QRCodeUtil.PasswordMaxLength(_printerType);
        }

        #region 親要素への干渉

        /// <summary>
        /// 表示アニメーション終了時.
        /// </summary>
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

            // Focus waits for the appearing animation to finish so the ID field receives input
            // once the dialog is fully shown.
            IdEntry.Focus();
        }

        /// <summary>
        /// ダイアログ外部(iOS=上部, Android=Backボタン)をタッチした際の処理.
        /// </summary>
        /// <returns>イベント伝播を抑制</returns>
        protected override bool OnBackButtonPressed()
        {
            ExecuteCancel();
            // Returning true stops the default back navigation. Cancellation is reported through
            // ExecuteCancel instead.
            return true;
        }

        #endregion

        #region プラットフォーム依存の制御

        /// <summary>
        /// 画面表示イベント.
        /// </summary>
        protected override void OnAppearing()
        {
            // Adding here and removing in OnDisappearing keeps the pair balanced, so repeated
            // appearances do not stack duplicate recognizers on the same views.
            ChangedPasswordCheckLabel.GestureRecognizers.Add(_changedPasswordTap);
            ChangedPasswordCheckImage.GestureRecognizers.Add(_changedPasswordTap);
            base.OnAppearing();
        }

        /// <summary>
        /// 画面非表示イベント.
        /// </summary>
        protected override void OnDisappearing()
        {
            ChangedPasswordCheckLabel.GestureRecognizers.Remove(_changedPasswordTap);
            ChangedPasswordCheckImage.GestureRecognizers.Remove(_changedPasswordTap);
            base.OnDisappearing();
        }

        #endregion

        #region タイトル文言

        /// <summary>
        /// タイトル文字取得.
        /// </summary>
        private string TitleLabelText
        {
            get
            {
                // Any type other than QX10 and CP2ndGeneration gets an empty title. The
                // placeholder below follows the same pattern.
                switch (_printerType)
                {
                    case PrinterTypeConstans.PrinterType.QX10:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Manual_Input_ID_QX10;
                    case PrinterTypeConstans.PrinterType.CP2ndGeneration:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Manual_Input_ID_CP2ndG;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// IDフォームのプレイスホルダー文字取得.
        /// </summary>
        private string IdEntryPlaceholderText
        {
            get
            {
                switch (_printerType)
                {
                    case PrinterTypeConstans.PrinterType.QX10:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Manual_Input_ID_PH_QX10;
                    case PrinterTypeConstans.PrinterType.CP2ndGeneration:
                        return FENLEDEX.Resources.Localize.LocalizeStrings.gl_QR_Manual_Input_ID_PH_CP2ndG;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// 有線モデルを除いて、必ずパスワードを入力する仕組み化のクエスチョン.
        /// </summary>
        private bool HasInputPasswordAlways
        {
            get
            {
                // Only QX10 makes the password optional. Every other type, including unlisted
                // ones, always requires it, which also hides the checkbox in Initialize.
                switch (_printerType)
                {
                    case PrinterTypeConstans.PrinterType.QX10:
                        return false;
                    default:
                        return true;
                }
            }
        }

        #endregion

        #region パスワード

        /// <summary>
        /// パスワード変更フラグ.
        /// </summary>
        private bool IsChangedPassword
        {
            get { return _isChangedPassword; }
            set
            {
                _isChangedPassword = value;
                // Ticking also enables PasswordEntry and unticking disables it, so the field can
                // only be edited while the flag would make CanExecuteOk check it.
                if (_isChangedPassword)
                {
                    ChangedPasswordCheckImage.Source = ImageSource.FromFile("ic_common_checkbox_on.png");
                    PasswordEntry.IsEnabled = true;
                }
                else
                {
                    ChangedPasswordCheckImage.Source = ImageSource.FromFile("ic_common_checkbox_off.png");
                    PasswordEntry.IsEnabled = false;
                }
            }
        }

        #endregion

        #region セキュリティの種類

        /// <summary>
        /// セキュリティの種類.
        /// </summary>
        private bool IsUseWPA3
        {
            get
            {
                // This is true only when the WPA3 radio button is checked. Otherwise the result
                // reports false.
                return WPA3RadioButton.IsChecked;
            }
        }

        #endregion

        #region 各イベント

        /// <summary>
        /// パスワード変更操作.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnSwitchChangedPasswordTapped(object sender, EventArgs e)
        {
            // Flipping the flag changes whether the password must be valid. For example, ticking
            // with an empty password can disable an OK that a valid ID alone had enabled.
            IsChangedPassword = !IsChangedPassword;
            OkButton.IsEnabled = CanExecuteOk();
        }

        /// <summary>
        /// OK操作.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnOkClicked(object sender, EventArgs e)
        {
            // The inputs are validated again rather than relying on the button's enabled state.
            if (CanExecuteOk())
            {
                ExecuteOk();
            }
        }

        /// <summary>
        /// キャンセル操作.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            ExecuteCancel();
        }

        /// <summary>
        /// ID入力文言が挿げ替えられた.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnIdTextChanged(object sender, TextChangedEventArgs e)
        {
            OkButton.IsEnabled = CanExecuteOk();
        }

        /// <summary>
        /// ID入力エンターが押された.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnIdTextCompleted(object sender, EventArgs e)
        {
            // Pressing Enter in the ID field submits straight away when the current inputs are
            // valid, without pressing OK.
            if (CanExecuteOk())
            {
                ExecuteOk();
            }
        }

        /// <summary>
        /// パスワード入力文言が挿げ替えられた.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            OkButton.IsEnabled = CanExecuteOk();
        }

        /// <summary>
        /// パスワードエンターが押された.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">イベント引数.</param>
        private void OnPasswordTextCompleted(object sender, EventArgs e)
        {
            if (CanExecuteOk())
            {
                ExecuteOk();
            }
        }

        /// <summary>
        /// OKボタンが実行可能か判定.
        /// </summary>
        /// <returns>判定結果</returns>
        private bool CanExecuteOk()
        {
            // The ID is always checked first. The password is checked only when it is required.
            // For example, for QX10 with the box unticked, only the ID decides the result and any
            // password text is ignored.
            if (!Models.Printer.PrinterSpec.QRCodeUtil.CheckId(_printerType, IdEntry.Text))
            {
                return false;
            }

            if (HasInputPasswordAlways || IsChangedPassword)
            {
                if (!Models.Printer.PrinterSpec.QRCodeUtil.CheckPassword(_printerType, PasswordEntry.Text))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// OK操作実行.
        /// </summary>
        private void ExecuteOk()
        {
            string password = null;
            // This uses the same condition as CanExecuteOk, so the password returned is exactly
            // the one that was validated. When no password is required, null is passed.
            if (HasInputPasswordAlways || IsChangedPassword)
            {
                password = PasswordEntry.Text;
            }

            // The true flag marks a confirmed input, carrying the ID text, the password or null,
            // and the WPA3 choice.
            SetResult(new ManualInputResult(true, IdEntry.Text, password, IsUseWPA3));
        }

        /// <summary>
        /// キャンセル操作実行.
        /// </summary>
        private void ExecuteCancel()
        {
            // Cancellation always yields a false flag, a null ID and password, and WPA3 false,
            // whatever has been typed.
            SetResult(new ManualInputResult(false, null, null, false));
        }

        #endregion
    }
}
