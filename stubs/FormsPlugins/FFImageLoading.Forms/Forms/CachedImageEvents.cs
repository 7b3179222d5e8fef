// Stand-in for FFImageLoading.Forms.CachedImageEvents (FFImageLoading.Forms package): the arguments of the
// CachedImage events.
using System;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; }
        }

        /// <summary>Raised after Success or Error.</summary>
        public class FinishEventArgs : EventArgs
        {
        }
    }
}
