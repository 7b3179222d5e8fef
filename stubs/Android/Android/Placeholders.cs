// Stand-ins for Android namespaces the code imports but hardly uses: Android.Animation (only a state list
// animator is cleared), Android.Hardware and Android.Text.Style (imported, nothing used), Android.Webkit
// (the web view whose settings a renderer sets).
namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}

namespace Android.Hardware
{
    public class SensorManager : Java.Lang.Object
    {
        private SensorManager()
        {
        }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; } = true;

        public bool UseWideViewPort { get; set; }

        public bool LoadWithOverviewMode { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
    }
}
