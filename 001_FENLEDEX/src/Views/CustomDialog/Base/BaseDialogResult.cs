/*
 * Carries a dialog's true/false outcome, which subclasses may also set.
 */
namespace FENLEDEX.Views.CustomDialog.Base
{
    public class BaseDialogResult
    {
        public bool Result { get; protected set; }
        public BaseDialogResult(bool result)
        {
            Result = result;
        }
    }
}
