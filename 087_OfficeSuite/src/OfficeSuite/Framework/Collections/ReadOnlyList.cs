using System;
using System.Collections.Generic;

namespace OfficeSuite.Framework.Collections
{
    public static class ReadOnlyList
    {
        /// <summary>
        /// One shared empty list a type.
        /// </summary>
        public static IReadOnlyList<T> Empty<T>() => Array.Empty<T>();
    }
}
