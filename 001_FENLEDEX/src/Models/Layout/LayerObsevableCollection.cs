using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// Collection of the decoration layers of a page. Views register their change handler under
    /// an id, so one view registers only once however often its items source is set.
    /// </summary>
    public class LayerObsevableCollection<T> : ObservableCollection<T>
    {
        private readonly Dictionary<string, NotifyCollectionChangedEventHandler> _handlers = new Dictionary<string, NotifyCollectionChangedEventHandler>();

        public LayerObsevableCollection()
        {
        }

        public LayerObsevableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public void AddCollectionChangeWithId(string id, NotifyCollectionChangedEventHandler handler)
        {
            RemoveCollectionChangeWithId(id);
            _handlers[id] = handler;
            CollectionChanged += handler;
        }

        public void RemoveCollectionChangeWithId(string id)
        {
            if (id != null && _handlers.TryGetValue(id, out var handler))
            {
                CollectionChanged -= handler;
                _handlers.Remove(id);
            }
        }
    }
}
