// Stand-in for Android.Database: the cursor over rows a content query returns.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Database
{
    /// <summary>
    /// The in-memory cursor starts before the first row and keeps moves to just before the first
    /// row or just after the last. It throws when read at those places or after Close, and reads a
    /// null or unparseable number as 0.
    /// </summary>
    public interface ICursor : IDisposable
    {
        int Count { get; }

        int Position { get; }

        bool IsClosed { get; }

        string[] GetColumnNames();

        int GetColumnIndex(string columnName);

        bool MoveToFirst();

        bool MoveToNext();

        bool MoveToPosition(int position);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        void Close();
    }

    /// <summary>A cursor over rows held in memory (what a query produced).</summary>
    internal sealed class RowCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows;
        private int _position = -1;

        public RowCursor(string[] columns, List<object[]> rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public int Count => _rows.Count;

        public int Position => _position;

        public bool IsClosed { get; private set; }

        public string[] GetColumnNames() => (string[])_columns.Clone();

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(_position + 1);

        public bool MoveToPosition(int position)
        {
            if (position >= _rows.Count)
            {
                _position = _rows.Count;
                return false;
            }
            if (position < 0)
            {
                _position = -1;
                return false;
            }
            _position = position;
            return true;
        }

        private object Value(int columnIndex)
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("Attempting to access a closed cursor");
            }
            if (_position < 0 || _position >= _rows.Count)
            {
                throw new IndexOutOfRangeException("Index " + _position + " requested, with a size of " + _rows.Count);
            }
            return _rows[_position][columnIndex];
        }

        public string GetString(int columnIndex)
        {
            var v = Value(columnIndex);
            return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public long GetLong(int columnIndex)
        {
            var v = Value(columnIndex);
            return v switch
            {
                null => 0,
                string s => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : 0,
                _ => Convert.ToInt64(v, CultureInfo.InvariantCulture),
            };
        }

        public int GetInt(int columnIndex) => unchecked((int)GetLong(columnIndex));

        public void Close() => IsClosed = true;

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }
    }
}
