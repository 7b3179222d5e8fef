/*
 * Copies three WebViewEx values to the native Android WebView settings: file access, wide viewport
 * and overview-mode loading. All three are copied when an element is first attached, then one at a
 * time as each bindable property changes. Every other property is left to the base
 * WebViewRenderer.
 */
using Android.OS;
using Android.Content;
using Android.Webkit;
using Android.Graphics;
using Android.Runtime;

using ARect = Android.Graphics.Rect;

using AWebView = Android.Webkit.WebView;
using AWebViewClient = Android.Webkit.WebViewClient;
using AWebChromeClient = Android.Webkit.WebChromeClient;

using XColor = Xamarin.Forms.Color;
using XWebView = Xamarin.Forms.WebView;
using XWebViewSource = Xamarin.Forms.WebViewSource;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using FENLEDEX.Views.Controls;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Controls.WebViewEx), typeof(FENLEDEX.Android.Views.Controls.WebViewExRenderer))]

namespace FENLEDEX.Android.Views.Controls
{
	public class WebViewExRenderer : WebViewRenderer
    {
        public WebViewExRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            // Copies only on a first attach. When one element replaces another, nothing is copied
            // here and the native settings keep their earlier values until each property changes.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            var webView = Control;
            // The cast relies on the export attribute, which registers this renderer for
            // WebViewEx.
            var element = e.NewElement as WebViewEx;
            webView.Settings.AllowFileAccess = element.AllowFileAccess;
            webView.Settings.UseWideViewPort = element.UseWideViewPort;
            webView.Settings.LoadWithOverviewMode = element.LoadWithOverviewMode;
        }

        /// <summary>
        /// The base runs first, then only the setting that changed is copied. A missing control, or
        /// an element that is not a WebViewEx, leaves everything as it is.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            var control = Control;
            var element = Element as WebViewEx;
            if (control == null || element == null)
            {
                return;
            }

            if (e.PropertyName == global::FENLEDEX.Views.Controls.WebViewEx.AllowFileAccessProperty.PropertyName)
            {
                control.Settings.AllowFileAccess = element.AllowFileAccess;
            }
            else if (e.PropertyName == global::FENLEDEX.Views.Controls.WebViewEx.UseWideViewPortProperty.PropertyName)
            {
                control.Settings.UseWideViewPort = element.UseWideViewPort;
            }
            else if (e.PropertyName == global::FENLEDEX.Views.Controls.WebViewEx.LoadWithOverviewModeProperty.PropertyName)
            {
                control.Settings.LoadWithOverviewMode = element.LoadWithOverviewMode;
            }
        }
	}
}
