/*
 * Shows the grid as a RecyclerView with a GridLayoutManager. It applies spacing and column count
 * from values the caller computes, and pauses FFImageLoading's image work while the user drags.
 * Spacing is split between the view's own padding and one item decoration that gives every cell
 * the same offsets. The offsets of neighbouring cells add up to one full spacing, and at the outer
 * edges padding plus offset add up to the requested padding.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FENLEDEX.Android.Common;

namespace FENLEDEX.Android.Views.Controls.GridView
{
    public class GridNativeView : RecyclerView
    {
        public GridNativeView(global::Android.Content.Context context) : base(context)
        {
            Initialize(Tuple.Create((IAttributeSet)null, 0));
        }

        public GridNativeView(global::Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(Tuple.Create(attrs, 0));
        }

        public GridNativeView(global::Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(Tuple.Create(attrs, defStyle));
        }

        #region override
        /// <summary>
        /// Image work is paused while a finger drags the list. It resumes only when scrolling is
        /// idle, and the view is then invalidated so cells redraw. Settling leaves the pause flag
        /// as it is, so a pause set during a drag lasts through the fling until idle.
        /// </summary>
        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            switch (state)
            {
                case RecyclerView.ScrollStateIdle:
                    ImageService.Instance.SetPauseWork(false);
                    Invalidate();
                    break;
                case RecyclerView.ScrollStateDragging:
                    ImageService.Instance.SetPauseWork(true);
                    break;
                case RecyclerView.ScrollStateSettling:
                default:
                    break;
            }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Worked example with all values already in pixels: spacing 8 and padding 16. Half and
        /// rest are both 4, so the view padding is 12 and each cell is offset 4 on each side. That
        /// gives 16 at the outer edges and 8 between cells. Columns and rows are split the same
        /// way.
        /// </summary>
        public void SetRendererSpace(int columnSpacing, int rowSpacing, int padding)
        {
            var cellColumnSpace = UIUtils.DpToPixels(columnSpacing);
            var cellRowSpace = UIUtils.DpToPixels(rowSpacing);
            var rendererPadding = UIUtils.DpToPixels(padding);

            var halfColumnSpace = cellColumnSpace / 2;
            var restColumnSpace = cellColumnSpace - halfColumnSpace;
            var halfRowSpace = cellRowSpace / 2;
            var restRowSpace = cellRowSpace - halfRowSpace;

            this.SetPadding(rendererPadding - halfColumnSpace, rendererPadding - halfRowSpace, 
                            rendererPadding - restColumnSpace, rendererPadding - restRowSpace);

            GridSpaceDecoration decoration = null;
            // Reuses the first decoration when it is a GridSpaceDecoration, so repeated calls
            // update offsets instead of stacking new ones. Otherwise a new decoration is added.
            if (this.ItemDecorationCount > 0)
            {
                decoration = this.GetItemDecorationAt(0) as GridSpaceDecoration;
            }

            if (decoration == null)
            {
                decoration = new GridSpaceDecoration();
                this.AddItemDecoration(decoration);
            }

            decoration.SetOffsets(restColumnSpace, restRowSpace, halfColumnSpace, halfRowSpace);
        }

        /// <summary>
        /// The span count is (width − columnSpacing) / itemWidth rounded up, and it is 1 when
        /// either value is not positive. For example, width 1000, spacing 40 and item 300 give (960
        /// + 299) / 300 = 4.19, which is truncated to 4.
        /// </summary>
        public void SetRendererSpanCount(Context context, double width, double itemWidth, int columnSpacing)
        {
            double noPaddingWidth = width - columnSpacing;
            int spanCount = 1;
            if (noPaddingWidth > 0 && itemWidth > 0)
            {
                spanCount = (int)(((noPaddingWidth) + (itemWidth - 1)) / itemWidth);
            }

            // An existing GridLayoutManager is updated in place. Any other layout manager, or
            // none, is replaced by a new grid.
            if (this.GetLayoutManager() is GridLayoutManager layoutManager)
            {
                layoutManager.SpanCount = spanCount;
            }
            else
            {
                this.SetLayoutManager(new GridLayoutManager(context, spanCount));
            }
        }
        #endregion
        #region private methods
        void Initialize(Tuple<IAttributeSet, int> values)
        {
        }
        #endregion
        /// <summary>
        /// Gives every item the same four offsets, whatever its position in the grid.
        /// </summary>
        private class GridSpaceDecoration : ItemDecoration
        {
            private int _leftOffset;
            private int _topOffset;
            private int _rightOffset;
            private int _bottomOffset;

            public void SetOffsets(int left, int top, int right, int bottom)
            {
                _leftOffset = left;
                _topOffset = top;
                _rightOffset = right;
                _bottomOffset = bottom;
            }

            public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                outRect.Set(_leftOffset, _topOffset, _rightOffset, _bottomOffset);
            }
        }
    }
}
