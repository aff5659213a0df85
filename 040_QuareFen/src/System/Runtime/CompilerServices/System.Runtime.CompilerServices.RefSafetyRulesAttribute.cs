/*
 * Declares an internal module-level attribute, allowed once and not inherited, whose constructor
 * stores its integer argument in the read-only Version field.
 */
using System;

namespace System.Runtime.CompilerServices {
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int b)
        {
            this.Version = b;
        }
    }
}
