/*
 * Wraps any value with a bound selection flag and offers a static helper that makes selection
 * exclusive across a list.
 */
using System.Collections.Generic;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Models.Layout
{
    public class SelectableItem<T> : BindableBase
    {
        T _item;
        bool _isSeleted;

        public T Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }

        public bool IsSelected
        {
            get { return _isSeleted; }
            set { SetProperty(ref _isSeleted, value); }
        }

        public SelectableItem(T item, bool isSelected = false)
        {
            Item = item;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Selects every entry whose Item equals selectItem and clears the rest, returning the last
        /// match or null. Every Item must be non-null, because Equals is called on it.
        /// </summary>
        public static SelectableItem<T> ExclusionSelectItem(object selectItem, List<SelectableItem<T>> items)
        {
            SelectableItem<T> selectItemT = null;

            foreach (var item in items)
            {
                if (item.Item.Equals(selectItem))
                {
                    item.IsSelected = true;
                    selectItemT = item;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            return selectItemT;
        }
    }
}
