// Stand-in for Xamarin.Essentials.Platform (its Android build), called by the Android activity. The
// Android types are taken as object / Array, as this assembly can't see them. None of the Essentials
// members the app calls needs the activity or pending permission requests, so there is nothing to do.
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(object activity, object bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
