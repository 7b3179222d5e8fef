/*
 * Holds one selectable line width with bound blur and selection flags, plus static helpers that
 * change a whole list of widths at once. Each setter goes through SetProperty so bound views see
 * the change.
 */
using System;
using System.Collections.Generic;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Models.Layout
{
    public class PenInfo : BindableBase
    {
        float _lineWidth;
        bool _isBlurred;
        bool _isSeleted;

        public float LineWidth
        {
            get { return _lineWidth; }
            set { SetProperty(ref _lineWidth, value); }
        }

        public bool IsBlurred
        {
            get { return _isBlurred; }
            set { SetProperty(ref _isBlurred, value); }
        }

        public bool IsSelected
        {
            get { return _isSeleted; }
            set { SetProperty(ref _isSeleted, value); }
        }

        public PenInfo(float lineWidth, bool isBlurred = false, bool isSelected = false)
        {
            LineWidth = lineWidth;
            IsBlurred = isBlurred;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Gives every entry the same blur flag. An empty list changes nothing.
        /// </summary>
        public static void SetBlur(bool isBlur, List<PenInfo> items)
        {
            foreach (var item in items)
            {
                item.IsBlurred = isBlur;
            }
        }

        /// <summary>
        /// Selects only the entries whose width equals lineWidth exactly (float Equals, no
        /// tolerance) and clears all the others. Returns the last match, or null when none matches.
        /// </summary>
        public static PenInfo ExclusionSelectLineWidth(float lineWidth, List<PenInfo> items)
        {
            PenInfo selectItem = null;

            foreach (var item in items)
            {
                if (item.LineWidth.Equals(lineWidth))
                {
                    item.IsSelected = true;
                    selectItem = item;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            return selectItem;
        }
    }
}
