/*
 * Extends the Xamarin.Forms WebView with three bindable boolean settings, stored through the
 * BindableProperty system so they can be set from XAML or data binding; this class only holds the
 * values and applies none of them.
 */
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class WebViewEx : WebView
    {
        /// <summary>
        /// A null default on a bool property resolves to false, so each setting is off until
        /// assigned.
        /// </summary>
        public static BindableProperty AllowFileAccessProperty = BindableProperty.Create("AllowFileAccess", typeof(bool), typeof(WebViewEx), null);
        public static BindableProperty UseWideViewPortProperty = BindableProperty.Create("UseWideViewPort", typeof(bool), typeof(WebViewEx), null);
        public static BindableProperty LoadWithOverviewModeProperty = BindableProperty.Create("LoadWithOverviewMode", typeof(bool), typeof(WebViewEx), null);

        /// <summary>
        /// Each wrapper reads and writes through GetValue/SetValue, which keeps bindings and change
        /// notification in effect.
        /// </summary>
        public bool AllowFileAccess
        {
            get { return (bool)GetValue(AllowFileAccessProperty); }
            set { SetValue(AllowFileAccessProperty, value); }
        }
        public bool UseWideViewPort
        {
            get { return (bool)GetValue(UseWideViewPortProperty); }
            set { SetValue(UseWideViewPortProperty, value); }
        }
        public bool LoadWithOverviewMode
        {
            get { return (bool)GetValue(LoadWithOverviewModeProperty); }
            set { SetValue(LoadWithOverviewModeProperty, value); }
        }
    }
}
