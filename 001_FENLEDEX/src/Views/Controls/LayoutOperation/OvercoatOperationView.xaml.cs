/*
 * Keeps the left and right scroll indicators in step with the horizontal item list, and logs
 * construction and finalization. Both handlers pass the grid width, the list's content width, the
 * list's own width and its scroll offset to UIUtils.OpacityScrollEffect, then give the returned
 * pair to the two indicators' opacities. Any other sender hides both indicators.
 */
using System;
using FENLEDEX.Common;
using SkiaSharp;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout.LayoutSettingItem;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Models.Renderer;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OvercoatOperationView : ContentView
    {
        //----------------------------------------
        //! @brief コンストラクタ
        //!
        //! @param なし
        //!
        //! @return なし
        //----------------------------------------
        public OvercoatOperationView()
        {
            DebugLog.Verbose(this, "Called Constructor");

            // Builds the XAML children, including ScrollLeft, ScrollRight and
            // OvercoatValueItemGrid, which the handlers read.
            InitializeComponent();
        }

        //----------------------------------------
        //! @brief デストラクタ
        //!
        //! @param なし
        //!
        //! @return なし
        //----------------------------------------
        ~OvercoatOperationView()
        {
            DebugLog.Verbose(this, "Called Destructor");
        }
        /// <summary>
        /// Runs on each scroll and takes the new offset from the event arguments.
        /// </summary>
        private void OvercoatValueItemView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (sender is HorizontalItemView view)
            {
                var scrollLeft = ScrollLeft;
                var scrollRight = ScrollRight;
                (scrollLeft.Opacity, scrollRight.Opacity) = UIUtils.OpacityScrollEffect(OvercoatValueItemGrid.Width, view.ContentSize.Width, view.Width, e.ScrollX);
            }
            else
            {
                ScrollLeft.Opacity = 0.0;
                ScrollRight.Opacity = 0.0;
            }
        }

        /// <summary>
        /// Runs after layout and reads the offset from the list itself, so the indicators are
        /// correct before any scroll.
        /// </summary>
        private void OvercoatValueItemView_LayoutChanged(object sender, EventArgs e)
        {
            if (sender is HorizontalItemView view)
            {
                var scrollLeft = ScrollLeft;
                var scrollRight = ScrollRight;
                (scrollLeft.Opacity, scrollRight.Opacity) = UIUtils.OpacityScrollEffect(OvercoatValueItemGrid.Width, view.ContentSize.Width, view.Width, view.ScrollX);
            }
            else
            {
                ScrollLeft.Opacity = 0.0;
                ScrollRight.Opacity = 0.0;
            }
        }
    }
}
