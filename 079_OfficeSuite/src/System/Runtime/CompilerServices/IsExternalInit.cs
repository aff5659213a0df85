/*
 * Declares the marker type the C# compiler needs for init-only setters.
 */
namespace System.Runtime.CompilerServices
{
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    class IsExternalInit
    {
    }
}
