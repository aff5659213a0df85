#nullable enable
using System.Collections.Generic;

namespace QuareFen.Presentation.Settings
{
    /// <summary>
    /// A settings page's value with the one it started from. Value is a field so that a page can
    /// hand it by reference to SetProperty.
    /// </summary>
    public class ChangeTracking<T> : IChangeTracking
    {
        private readonly T originalValue;

        public T Value;

        public ChangeTracking(T value)
        {
            this.originalValue = this.Value = value;
        }

        /// <summary>
        /// True while Value differs from the starting value; changing it back clears it.
        /// </summary>
        public bool IsChanged => !EqualityComparer<T>.Default.Equals(originalValue, Value);
    }

    public interface IChangeTracking
    {
        bool IsChanged { get; }
    }
}
