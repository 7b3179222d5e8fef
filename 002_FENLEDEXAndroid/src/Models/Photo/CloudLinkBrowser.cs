/*
 * Opens a URI in an Android Custom Tab and is registered as the Xamarin.Forms dependency for
 * ICloudLinkBrowser. OpenAsync first targets the Chrome package. If no activity can handle that,
 * it logs the error and retries with no package set, so the system chooses the browser. Any other
 * exception is logged and swallowed. OpenAsyncIn builds the tab intent and launches it from the
 * app's current activity. CloseAsync does nothing.
 */
using System;
using System.Threading.Tasks;

using Android.Content;

using AndroidX.Browser.CustomTabs;

using FENLEDEX.Library.Log;
using FENLEDEX.Models.Photo;

using AndroidApp = Android.App.Application;
using AndroidURI = Android.Net.Uri;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Photo.CloudLinkBrowser))]

namespace FENLEDEX.Android.Models.Photo
{
    public class CloudLinkBrowser : ICloudLinkBrowser
    { 
        private const string ChromePackageName = "com.android.chrome";

        public async Task OpenAsync(Uri uri)
        {
            try
            {            
                this.OpenAsyncIn(uri, ChromePackageName);       
            }
            catch (ActivityNotFoundException e)
            {
                DebugLog.Error(this, e);
                // This retry runs inside the catch block, so an exception it throws is not caught
                // here and faults the returned task.
                this.OpenAsyncIn(uri);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        public async Task CloseAsync()
        {
        }

        private void OpenAsyncIn(Uri uri, string packageName = null)
        {
            // A null URI is ignored and nothing is launched.
            if (uri != null)
            {             
                using var u = AndroidURI.Parse(uri.AbsoluteUri);
 
                var builder = new CustomTabsIntent.Builder();
                
                builder.SetShowTitle(true);
                var customTabsIntent = builder.Build();

                customTabsIntent.Intent.SetFlags(ActivityFlags.ClearTop);
                if (!string.IsNullOrEmpty(packageName))
                {
                    customTabsIntent.Intent.SetPackage(packageName);
                }

                // The tab is launched from the current foreground activity. This requires the
                // application object to be FENLEDEXApplication.
                var app = AndroidApp.Context as FENLEDEXApplication;
                customTabsIntent.LaunchUrl(app.CurrentActivity, u);
            }
        }
    }
}
