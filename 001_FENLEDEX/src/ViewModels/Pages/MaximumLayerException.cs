using System;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// A stamp or text cannot be added: the page already holds the most items it may have.
    /// </summary>
    public class MaximumLayerException : Exception
    {
        public MaximumLayerException()
        {
        }
    }
}
