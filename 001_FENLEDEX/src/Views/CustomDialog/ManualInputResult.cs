/*
 * Holds a dialog's outcome flag plus an id, password and WPA3 flag, all set only by the
 * constructor.
 */
using FENLEDEX.Views.CustomDialog.Base;

namespace FENLEDEX.Views.CustomDialog
{
    public class ManualInputResult : BaseDialogResult
    {
        /// <summary>
        /// Omitting isUseWPA3 leaves it false.
        /// </summary>
        public ManualInputResult(bool result, string id, string password, bool isUseWPA3 = false) : base(result)
        {
            this.Id = id;
            this.Password = password;
            this.IsUseWPA3 = isUseWPA3;
        }
        public string Id { get; private set; }
        public string Password { get; private set; }
        public bool IsUseWPA3 { get; private set; }
    }
}
