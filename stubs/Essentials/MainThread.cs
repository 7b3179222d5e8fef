// Stand-in for Xamarin.Essentials.MainThread: asks Xamarin.Forms' platform services (the main-thread
// dispatcher the platform installs) whether the caller is on the main thread.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Device.IsInvokeRequired;
    }
}
