using FENLEDEX.Library.Common;

namespace FENLEDEX.Common
{
    /// <summary>
    /// What the grid preview panel (PreviewView) shows: the image, the texts of its two buttons
    /// (null hides a button) and, where the grid selects, whether the image is checked.
    /// </summary>
    public class GridPreviewInfo
    {
        public IBaseImage Image { get; }

        public string CancelText { get; }

        public string ActionText { get; }

        /// <summary>
        /// Null leaves the check marks as they are.
        /// </summary>
        public bool? CheckedStatus { get; }

        public GridPreviewInfo(IBaseImage image, string cancelText, string actionText, bool? checkedStatus = null)
        {
            Image = image;
            CancelText = cancelText;
            ActionText = actionText;
            CheckedStatus = checkedStatus;
        }
    }
}
