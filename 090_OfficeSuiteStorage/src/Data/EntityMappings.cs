/*
 * Keeps a private, static dictionary that holds one EntityMapping for each Type key.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace OfficeSuite.Storage.Data
{
    public static class EntityMappings
    {
        /// <summary>
        /// Static, so all callers within this class share a single map.
        /// </summary>
        private static Dictionary<Type, EntityMapping> mappings = new Dictionary<Type, EntityMapping>();
    }
}
