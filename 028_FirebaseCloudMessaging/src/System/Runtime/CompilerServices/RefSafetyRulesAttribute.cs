using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This class is for RefSafety Rules Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : System.Attribute
    {
        /// <summary>
        /// Holds the ref safety rules version passed in by whoever applies the attribute.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
