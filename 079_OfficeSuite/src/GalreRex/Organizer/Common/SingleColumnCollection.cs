using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace OfficeSuite.Organizer.Common
{
    /// <summary>
    /// Keeps unique values in a set and exposes them as one delimited string column via
    /// SerializedValue.
    /// </summary>
    [ComplexType]
    public abstract class SingleColumnCollection<T> : ICollection<T>
    {
        private const string DefaultValueSeparator = "|";
        private HashSet<T> data { get; set; }
        /// <summary>Raised after the values change, so an owner can mark the column as modified.</summary>
        public event EventHandler CollectionChanged;
        private readonly string[] DefaultValueSeparators = { DefaultValueSeparator };

        public SingleColumnCollection()
        {
            data = new HashSet<T>();
        }

        /// <summary>
        /// Converts a single raw string element to individual value type.
        /// If not overriden, the default ComponentModel converter will be used.
        /// </summary>
        /// <param name="rawValue">A single raw string representation used for conversion.</param>
        protected virtual T ConvertSingleValueToRuntime(string rawValue)
        {
            return (T) System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(rawValue);
        }

        /// <summary>
        /// Converts a value to a persistable string representation.
        /// If not overriden, the default ComponentModel converter will be used.
        /// </summary>
        /// <param name="value">A collection item value to be converted as a string.</param>
        protected virtual string ConvertSingleValueToPersistable(T value)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertToString(value);
        }

        /// <summary>
        /// An override should keep ValueSeparator and ValueSeparators in agreement, or saved text
        /// will not split back into the same values.
        /// </summary>
        protected virtual string ValueSeparator => DefaultValueSeparator;
        protected virtual string[] ValueSeparators => DefaultValueSeparators;

        public string SerializedValue
        {
            // The order of values follows set enumeration, so the saved text may differ from the
            // order items were added.
            get => string.Join(ValueSeparator, data.Select(x => ConvertSingleValueToPersistable(x)));
            set
            {
                // Clearing first means null or empty input leaves an empty collection, not the
                // previous contents.
                data.Clear();

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Each piece goes through the converter, so an empty segment, such as in "1||2",
                // reaches it as an empty string. Duplicates in the text collapse into one value.
                data = new HashSet<T>(value.Split(ValueSeparators, StringSplitOptions.None).Select(x => ConvertSingleValueToRuntime(x)));
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Add(T item)
        {
            data.Add(item);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                data.Add(item);
            }
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            data.Clear();
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Contains(T item)
        {
            return data.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            data.CopyTo(array, arrayIndex);
        }

        public int Count => data.Count;
        public bool IsReadOnly => false;

        public bool Remove(T item)
        {
            bool removed = data.Remove(item);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            return removed;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
