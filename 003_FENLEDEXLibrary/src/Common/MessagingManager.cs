/*
 * Keeps one callback per view while holding each view only through a weak reference, so
 * registering does not keep the view alive. AddListener replaces the callback of a view that is
 * already registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEDEX.Library.Common
{
	public class MessagingManager<TView, TArg> where TView : class
	{
		private readonly Dictionary<WeakReference<TView>, Action<TArg>> _dictionary = new Dictionary<WeakReference<TView>, Action<TArg>>();
		/// <summary>
		/// Gen-0 collection count at the last prune. Dead references appear only after a
		/// collection, so Cleaner skips its scan while the count stays the same, for example still
		/// 5.
		/// </summary>
		private int _lastCollectionCount;

		public void AddListener(TView view, Action<TArg> action)
		{
			Cleaner();

			WeakReference<TView> key = Find(view);
			if (key == null)
			{
				key = new WeakReference<TView>(view);
				_dictionary.Add(key, action);
			}
			else
			{
				_dictionary[key] = action;
			}
		}

		public bool RemoveListener(TView view)
		{
			Cleaner();

			WeakReference<TView> key = Find(view);
			if (key == null)
				return true;
			return _dictionary.Remove(key);
		}

		public void Notify(TArg arg, Func<TView, bool> predict)
		{
			var actions = _dictionary.Select(pair =>
			{
				TView view;
				return pair.Key.TryGetTarget(out view) && predict(view) ? pair.Value : null;
			})
					   .Where(value => value != null).ToList();
			// Callbacks are copied into a list first, so a callback can add or remove listeners
			// safely.
			foreach (var action in actions)
				action(arg);
		}

		private void Cleaner()
		{
			int collectionCount = GC.CollectionCount(0); 
			if (_lastCollectionCount == collectionCount)
				return;

			var deletes = new List<WeakReference<TView>>();
			foreach (var key in _dictionary.Keys)
			{
				TView item;
				if (!key.TryGetTarget(out item))
					deletes.Add(key);
			}
			foreach (var key in deletes)
				_dictionary.Remove(key);

			_lastCollectionCount = GC.CollectionCount(0);
		}

		private WeakReference<TView> Find(TView view)
		{
			// Linear scan with Equals, because each WeakReference key is a distinct object that a
			// dictionary lookup cannot match.
			foreach (WeakReference<TView> key in _dictionary.Keys)
			{
				TView item;
				if (key.TryGetTarget(out item) && item.Equals(view))
					return key;
			}
			return null;
		}
	}
}
