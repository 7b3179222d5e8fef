/*
 * Pairs the boolean result passed to the base dialog result with a password string given at
 * construction.
 */
using FENLEDEX.Views.CustomDialog.Base;

namespace FENLEDEX.Views.CustomDialog
{
    public class NewPasswordResult : BaseDialogResult
    {
        public NewPasswordResult(bool result, string password) : base(result)
        {
            Password = password;
        }

        /// <summary>
        /// Only settable inside this class, so callers read the constructor's value.
        /// </summary>
        public string Password { get; private set; }
    }
}
