/*
 * Each instance has its own TaskCompletionSource. TrySetResult keeps only the first result set,
 * and it ignores later calls.
 */
using System.Threading.Tasks;

namespace FENLEDEX.Views.CustomDialog.Base
{
    public class DialogArgs
    {
        public TaskCompletionSource<BaseDialogResult> Result { get; }

        public void SetResult(BaseDialogResult result)
        {
            Result.TrySetResult(result);
        }

        public DialogArgs()
        {
            Result = new TaskCompletionSource<BaseDialogResult>();
        }
    }
}
