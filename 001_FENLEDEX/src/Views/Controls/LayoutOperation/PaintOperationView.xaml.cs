/*
 * Code-behind for a Xamarin.Forms view that logs its construction and finalization and keeps two
 * edge indicators, ScrollLeft and ScrollRight, faded to match a horizontal scroll view. Both the
 * scroll and layout handlers pass the same widths to UIUtils.OpacityScrollEffect and assign its
 * returned pair as left and right opacity.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Library.Log;
using FENLEDEX.Common;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaintOperationView : ContentView
    {
        public PaintOperationView()
        {
            DebugLog.Verbose(this,"Called Constructor");
            // InitializeComponent assigns the named XAML elements that the handlers below read, so
            // it must run before any handler fires.
            InitializeComponent();
        }
        /// <summary>
        /// The finalizer runs on garbage collection and only logs.
        /// </summary>
        ~PaintOperationView()
        {
            DebugLog.Verbose(this,"Called Destructor");
        }
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The tuple result is assigned in order: first value to ScrollLeft, second to
            // ScrollRight.
            if (sender is ScrollView scrollView)
            {
                (ScrollLeft.Opacity, ScrollRight.Opacity) = UIUtils.OpacityScrollEffect(
                    PaintSettingItemGrid.Width,
                    scrollView.ContentSize.Width,
                    scrollView.Width,
                    e.ScrollX);
            }
            else
            {
                // If the sender is not a ScrollView, both indicators are hidden.
                ScrollLeft.Opacity = 0;
                ScrollRight.Opacity = 0;
            }
        }
        /// <summary>
        /// A resize changes the widths without raising Scrolled, so opacity is recomputed here from
        /// the current ScrollX.
        /// </summary>
        private void ScrollView_LayoutChanged(object sender, EventArgs e)
        {
            if (sender is ScrollView scrollView)
            {
                (ScrollLeft.Opacity, ScrollRight.Opacity) = UIUtils.OpacityScrollEffect(
                    PaintSettingItemGrid.Width,
                    scrollView.ContentSize.Width,
                    scrollView.Width,
                    scrollView.ScrollX);
            }
            else
            {
                ScrollLeft.Opacity = 0;
                ScrollRight.Opacity = 0;
            }
        }
    }
}
