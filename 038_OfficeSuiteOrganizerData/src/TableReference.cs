using System;

using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Data
{
    /// <summary>
    /// Encapsulates a reference to another table.
    /// </summary>
    /// <typeparam name="T">Type of the item in the referenced table.</typeparam>
    [Serializable]
    public struct TableReference<T> where T : class, IDataItem
    {
        /// <summary>
        /// The referenced item; the property setter also tracks a replaced item in DeletedItem.
        /// </summary>
        internal T value;

        /// <summary>
        /// Gets the item that was previously referenced and was deleted.
        /// </summary>
        /// <remarks>
        /// This is optional and only gets set when a previously attached item gets deleted and a new one gets
        /// attached in its place. That way, the underlying data repository can check if the old referenced 
        /// item is still referenced elsewhere and can remove it if not.
        /// </remarks>
        public T DeletedItem { get; private set; }

        public TableReference(T value)
        {
            this.value = value;
            this.DeletedItem = null;
        }

        /// <summary>
        /// Gets or sets the item currently referenced. 
        /// </summary>
        public T Value
        {
            get
            {
                return value;
            }
            // A struct: setting Value on a copy leaves the original and its DeletedItem unchanged.
            set
            {
                if (value == null)
                {
                    // Items with Id 0 were never stored, so dropping them records nothing to clean
                    // up.
                    if (this.value != null && this.value.Id != 0)
                    {
                        this.DeletedItem = this.value;
                    }
                }
                else
                {
                    if (value != Value && this.value != null && this.value.Id != 0)
                    {
                        this.DeletedItem = this.value;
                    }

                    // Reattaching the item held in DeletedItem clears it again so that item is not
                    // removed.
                    if (value.Id == DeletedItem?.Id)
                    {
                        this.DeletedItem = null;
                    }
                }

                this.value = value;
            }
        }

        /// <summary>
        /// Compares the referenced item with other directly, not with another TableReference's
        /// item.
        /// </summary>
        public override bool Equals(object other)
        {
            if (value == null)
            {
                return other == null;
            }

            return other == null ? false : value.Equals(other);
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return value == null ? "" : value.ToString();
        }

        public static implicit operator TableReference<T>(T value)
        {
            return new TableReference<T>(value);
        }

        public static explicit operator T(TableReference<T> value)
        {
            return value.Value;
        }
    }
}
