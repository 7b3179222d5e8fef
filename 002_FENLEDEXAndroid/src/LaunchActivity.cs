/*
 * Serves as the launcher entry point and immediately hands off to MainActivity. It copies a
 * non-empty OpenExternalBrowserURL extra into the new intent, then finishes itself so only
 * MainActivity remains. The forwarded intent has no action, so MainActivity.OnResume handles it in
 * its default branch.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

#nullable enable
namespace FENLEDEX.Android
{
    [Activity(Name= "jp.co.selnevel.ic.photolayout.LaunchActivity", Label = "@string/App_Name_Short", Icon = "@mipmap/ic_launcher", MainLauncher = true, Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LaunchActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            using (Intent intent = new Intent(this, typeof(MainActivity)))
            {
                var uri = Intent?.Extras?.GetString("OpenExternalBrowserURL");
                if (!string.IsNullOrEmpty(uri))
                {
                    intent.PutExtra("OpenExternalBrowserURL", uri);
                }
                StartActivity(intent);
                Finish();
            }
        }
    }
}
