/*
 * Contract for a keyed list of layout operation items with initialize, terminate and select steps;
 * Initialize takes keys to exclude.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENLEDEX.Models.Layout
{
    public interface ILayoutOperationList
    {
        string ListKey { get; }

        ObservableCollection<LayoutOperationItem> Items { get; }

        void Initialize(IEnumerable<string> blackListKeys);
        void Terminate();
        void SelectItem(LayoutOperationItem item);
    }
}
