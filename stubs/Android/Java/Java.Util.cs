// Stand-in for the Java.Util binding: the default locale (from .NET's current culture), a list of Java
// objects and a bit set.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly CultureInfo _culture;

        private Locale(CultureInfo culture) => _culture = culture;

        /// <summary>
        /// Each read builds a fresh Locale from the current culture, where Java keeps one default
        /// until setDefault.
        /// </summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        /// <summary>ISO 3166 country code, upper case; empty when the culture names no region.</summary>
        public string Country
        {
            get
            {
                if (_culture.Equals(CultureInfo.InvariantCulture) || _culture.IsNeutralCulture)
                {
                    return string.Empty;
                }
                try
                {
                    return new RegionInfo(_culture.Name).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                    return string.Empty;
                }
            }
        }

    }

    public class ArrayList : Java.Lang.Object, Java.IO.ISerializable
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();

        public ArrayList()
        {
        }

        public bool Add(Java.Lang.Object item)
        {
            _items.Add(item);
            return true;
        }

        public Java.Lang.Object[] ToArray() => _items.ToArray();
    }

    public class BitSet : Java.Lang.Object
    {
        private readonly HashSet<int> _bits = new HashSet<int>();

        public void Set(int bitIndex)
        {
            if (bitIndex < 0)
            {
                // Java throws IndexOutOfBoundsException here; this stub throws
                // ArgumentOutOfRangeException, and Get does the same.
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }
            _bits.Add(bitIndex);
        }

        public bool Get(int bitIndex)
        {
            if (bitIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            }
            return _bits.Contains(bitIndex);
        }
    }
}
