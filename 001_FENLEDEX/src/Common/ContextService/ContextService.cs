/*
 * Resolves the platform's IContextService from the Xamarin.Forms DependencyService anew on each
 * call to Get.
 */
using FENLEDEX.Library.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FENLEDEX.Common.ContextService
{
    public static class ContextService
    {
        public static IContextService Get() => DependencyService.Get<IContextService>();
    }
}
