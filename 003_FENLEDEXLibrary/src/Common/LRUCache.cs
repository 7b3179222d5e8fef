/*
 * Keeps at most MaxSize key/value pairs. A Dictionary gives lookup by key, and a LinkedList holds
 * the same pairs ordered from most to least recently added. Add puts its pair at the head, then
 * evicts from the tail until the count fits. The optional removeAction is called for each value
 * that leaves through Remove, RemoveLast, eviction or Clear. Every public mutator locks _list,
 * while Keys, Values and Count read the list without that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEDEX.Library.Common
{
    /// <summary>
    /// LRUキャッシュ
    /// </summary>
    public class LRUCache<TKey, TValue>
    {
        /// <summary>リストの最大数</summary>
        public int MaxSize { get; private set; }

        /// <summary>キャッシュ削除時のコールバック</summary>
        private readonly Action<TValue> _removeAction;

        /// <summary>リストのキー</summary>
        public IEnumerable<TKey> Keys
        {
            // Lazily projects the live list, so keys come most recent first.
            get { return _list.Select(pair => pair.Key); }
        }

        /// <summary>リストの値</summary>
        public IEnumerable<TValue> Values
        {
            get { return _list.Select(pair => pair.Value); }
        }

        /// <summary>リストの数</summary>
        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Each value is the same pair stored in _list, so the matching list node can be found by
        /// the pair's value equality.
        /// </summary>
        private readonly Dictionary<TKey, KeyValuePair<TKey, TValue>> _dictionary =
            new Dictionary<TKey, KeyValuePair<TKey, TValue>>();

        private readonly LinkedList<KeyValuePair<TKey, TValue>> _list =
            new LinkedList<KeyValuePair<TKey, TValue>>();

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="maxSize">リストの最大数</param>
        /// <param name="removeAction">キャッシュ削除時のコールバック</param>
        public LRUCache(int maxSize, Action<TValue> removeAction = null)
        {
            this.MaxSize = maxSize;
            this._removeAction = removeAction;
        }

        /// <summary>
        /// キャッシュを追加.
        /// </summary>
        /// <param name="key">キー.</param>
        /// <param name="value">値.</param>
        public void Add(TKey key, TValue value)
        {
            lock (_list)
            {
                AddCache(key, value);
            }
        }

        /// <summary>
        /// キャッシュを削除.
        /// </summary>
        /// <param name="key">キー.</param>
        public void Remove(TKey key)
        {
            lock (_list)
            {
                RemoveCache(key);
            }
        }

        /// <summary>
        /// 最後のキャッシュを削除.
        /// </summary>
        public void RemoveLast()
        {
            lock (_list)
            {
                // Count − 1 removes exactly the tail entry. On an empty cache this is −1, and
                // FlushCache does nothing.
                FlushCache(_list.Count - 1);
            }
        }

        /// <summary>
        /// キャッシュを削除.
        /// </summary>
        /// <param name="noCallback">キャッシュ削除時のコールバックの有無</param>
        public void Clear(bool noCallback = false)
        {
            lock (_list)
            {
                ClearCache(noCallback);
            }
        }

        /// <summary>
        /// キャッシュを追加.
        /// </summary>
        /// <param name="key">キー.</param>
        /// <param name="value">値.</param>
        private void AddCache(TKey key, TValue value)
        {
            // リストから検索
            KeyValuePair<TKey, TValue> pair;
            // Replacing a key moves it to the head with the new value; removeAction is not called
            // for the value being replaced.
            if (_dictionary.TryGetValue(key, out pair))
            {
                // 見つかったらリストを削除し先頭に追加する
                _list.Remove(pair);
                pair = new KeyValuePair<TKey, TValue>(key, value);
                _dictionary[key] = pair;
                _list.AddFirst(pair);
            }
            else
            {
                // 見つからなかったらリストの先頭に追加する
                pair = new KeyValuePair<TKey, TValue>(key, value);
                // The key was just looked up, so Add cannot hit a duplicate here. The flush that
                // follows trims the tail: with MaxSize 2, adding A, B, C leaves C, B and evicts A
                // through removeAction, and with MaxSize 0 each added value is evicted at once.
                _dictionary.Add(key, pair);
                _list.AddFirst(pair);
            }

            // リミットに達したら削除する
            FlushCache(MaxSize);
        }

        /// <summary>
        /// キャッシュを削除.
        /// </summary>
        /// <param name="key">キー.</param>
        private void RemoveCache(TKey key)
        {
            // リストから検索
            KeyValuePair<TKey, TValue> pair;
            // A missing key does nothing. A found value goes to removeAction before leaving both
            // collections, and LinkedList.Remove searches the list linearly.
            if (_dictionary.TryGetValue(key, out pair))
            {
                // 見つかったら削除する
                _removeAction?.Invoke(pair.Value);
                _dictionary.Remove(key);
                _list.Remove(pair);
            }
        }

        /// <summary>
        /// リストから指定位置までを削除.
        /// </summary>
        /// <param name="maxSize">指定位置</param>
        private void FlushCache(int maxSize)
        {
            // A negative limit skips trimming entirely, so a cache built with a negative MaxSize
            // never evicts.
            if (maxSize < 0)
            {
                return;
            }

            while (_list.Count > maxSize)
            {
                // The tail is the least recently added pair, and Last is non-null whenever Count
                // exceeds a non-negative limit.
                var last = _list.Last;
                if (last != null)
                {
                    _removeAction?.Invoke(last.Value.Value);
                    _dictionary.Remove(last.Value.Key);
                    _list.Remove(last.Value);
                }
            }
        }

        /// <summary>
        /// キャッシュを削除.
        /// </summary>
        /// <param name="noCallback">キャッシュ削除時のコールバックの有無</param>
        private void ClearCache(bool noCallback)
        {
            if (!noCallback)
            {
                // Callbacks run in dictionary enumeration order, not recency order; noCallback
                // skips them all.
                foreach (var pair in _dictionary)
                {
                    _removeAction?.Invoke(pair.Value.Value);
                }
            }

            _dictionary.Clear();
            _list.Clear();
        }
    }
}
