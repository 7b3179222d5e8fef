/*
 * Names the two horizontal directions a swipe can take, left or right.
 */
using Android.Content;
using Android.Views;
using FENLEDEX.Android.Views.Controls;
using AView = Android.Views.View;
using WView = Xamarin.Forms.View;

namespace FENLEDEX.Android.Views.Controls
{
    public enum SwipeDirection
    {
        Left,
        Right
    }
}
