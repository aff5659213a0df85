using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// Tracks whether an entity has been saved and which properties were assigned since it was
    /// loaded or last written.
    /// </summary>
    public abstract class BaseDbEntity : IDbEntity, IHasId
    {
        /// <inheritdoc />
        public int Id { get; set; }

        /// <inheritdoc />
        public bool IsNew { get; set; } = true;

        /// <inheritdoc />
        public bool IsDirty => DirtyProperties.Count > 0;

        /// <inheritdoc />
        public HashSet<string> DirtyProperties { get; private set; } = new HashSet<string>();

        private readonly Dictionary<string, EventHandler> collectionChangedHandlers =
            new Dictionary<string, EventHandler>();

        protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null)
        {
            // Setting a property to an equal value leaves it clean, so repeating an assignment
            // never triggers an update.
            if (!EqualityComparer<T>.Default.Equals(property, value))
                {
                property = value;
                AddDirtyProperty(propertyName);
            }
        }
    
        /// <summary>
        /// Collections are compared by their serialized text, so replacing one with an
        /// equal-content collection is not a change.
        /// </summary>
        protected void SetSingleColumnCollectionProperty<T, U>(ref T property, T value, [CallerMemberName] string propertyName = null)
        where T : SingleColumnCollection<U>
        {
            string propertyValueAsString = property?.SerializedValue;
            string valueAsString = value?.SerializedValue;
            
            // No intention to check elements of collections for equality, so using SerializedValue property.
            if (propertyValueAsString != valueAsString)
            {
                if (property != null && collectionChangedHandlers.TryGetValue(propertyName, out var oldHandler))
                {
                    // The handler stored for this property is the one added earlier, so removing it
                    // detaches the old collection.
                    property.CollectionChanged -= oldHandler;
                }
                property = value;
                AddDirtyProperty(propertyName);
                
                if (property != null)
                {
                    if (!collectionChangedHandlers.TryGetValue(propertyName, out var handler))
                    {
                        handler = (sender, eventArgs) => AddDirtyProperty(propertyName);
                        collectionChangedHandlers[propertyName] = handler;
                    }
                    property.CollectionChanged += handler;
                }   
            }
        }

        /// <inheritdoc />
        public void ResetDirtyProperties()
        {
            // A fresh set replaces the old one instead of clearing it, so a copy taken before the
            // reset, as Update does, keeps the old names.
            if (DirtyProperties == null || DirtyProperties.Count > 0)
            {
                DirtyProperties = new HashSet<string>();
            }
        }

        /// <summary>
        /// Adds the specified changed property to the entity's dirty property collection.
        /// </summary>
        /// <param name="propertyName">Name of the changed property with which this <see cref="BaseDbEntity"/> has to added to the <see cref="DirtyProperties"/> collection.</param>
        protected void AddDirtyProperty([CallerMemberName] string propertyName = null)
        {
            DirtyProperties.Add(propertyName);
        }
    }
}
