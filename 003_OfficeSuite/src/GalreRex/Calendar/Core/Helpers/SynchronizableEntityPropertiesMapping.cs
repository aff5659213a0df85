/*
 * Keeps a fixed registry, per entity type, of property names whose changes must be pushed to the
 * server. The folder entity type maps to the nested Folder set and CalendarEvent maps to the
 * nested Event set.
 */
using OfficeSuite.Calendar.Storage.Entities;

using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Helpers
{
    public static class SynchronizableEntityPropertiesMapping
    {
        private static Dictionary<Type, HashSet<string>> synchronizableProperties;

        static SynchronizableEntityPropertiesMapping()
        {
            // The folder entity type is fully qualified because, inside this class, the simple
            // name Folder binds to the nested Folder class below.
            synchronizableProperties = new Dictionary<Type, HashSet<string>>()
            {
                { typeof(global::OfficeSuite.Calendar.Storage.Entities.Folder), Folder.SyncProperties },
                { typeof(CalendarEvent), Event.SyncProperties }
            };
        }

        public static IEnumerable<string> GetSynchronizableProperties(Type entityType)
        {
            // Keys are matched by exact Type, so an unregistered type, including a base or derived
            // type of a registered one, gets an empty sequence rather than an exception.
            if (!synchronizableProperties.ContainsKey(entityType))
            {
                return Enumerable.Empty<string>();
            }

            var properties = synchronizableProperties[entityType];

            return properties;
        }

        public static class Folder
        {
            public static string Name;
            public static string Color;
            public static HashSet<string> SyncProperties { get; }

            static Folder()
            {
                Name = "Name";
                Color = "Color";

                // The set holds the field values from when the static constructor ran; assigning a
                // new string to Name or Color later does not change the set's contents.
                SyncProperties = new HashSet<string>()
                {
                    Name, Color
                };
            }
        }

        public static class Event
        {
            public static string Summary;
            public static HashSet<string> SyncProperties { get; }

            static Event()
            {
                Summary = "Summary";

                SyncProperties = new HashSet<string>()
                {
                    Event.Summary
                };
            }
        }
    }
}
