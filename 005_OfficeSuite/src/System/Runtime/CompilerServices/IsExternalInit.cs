/*
 * Defines the marker type that C# init accessors need on older frameworks.
 */
using System.ComponentModel;

namespace System.Runtime.CompilerServices
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class IsExternalInit
    {
    }
}
