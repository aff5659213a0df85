using System;
using System.ComponentModel;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// THIS TYPE IS NOT MEANT TO BE USED OR REFERENCED BY ANY CODE IN USER PROJECTS.
    /// 
    /// The presence of <see cref="RefSafetyRulesAttribute"/> instructs the compilers
    /// (and equivalent tools) to apply different safe-to-escape rules for the members defined within.  
    /// 
    /// <see cref="Microsoft.CodeAnalysis.EmbeddedAttribute"/> has special meaning to the compilers
    /// (and equivalent tools) and requires a special implementation.  It must be directly
    /// included in the project, even if some other binary or package already contains it.
    /// <para/>
    /// Generally speaking, the implementation must have the following properties:
    /// 
    /// <list type="number">
    /// <item>
    /// <description>
    /// It must not have any dependencies.  If this type needs to reference any
    /// framework type, that dependency must be removed for this type.
    /// </description>
    /// </item>
    /// <item>
    /// <description>
    /// It must be internal.
    /// </description>
    /// </item>
    /// <item>
    /// <description>
    /// It must not be address exposed.  It must not leak outside the library. 
    /// </description>
    /// </item>
    /// </list>
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The ref safety rules version the compiler applied to the module.
        /// </summary>
        public readonly int Version;

        /// <summary>
        /// Applied to a module, it makes the compiler use the safe-to-escape rules for the given
        /// version when checking ref usage of members defined within, so consumers see consistent
        /// ref-escape behaviour.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
