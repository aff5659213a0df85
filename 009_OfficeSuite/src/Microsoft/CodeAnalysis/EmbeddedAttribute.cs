using System;
using System.ComponentModel;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// THIS TYPE IS NOT MEANT TO BE USED OR REFERENCED BY ANY CODE IN USER PROJECTS.
    /// 
    /// The presence of <see cref="EmbeddedAttribute"/> has special meaning to the compilers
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
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
