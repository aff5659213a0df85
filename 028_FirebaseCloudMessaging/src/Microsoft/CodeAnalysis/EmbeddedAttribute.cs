using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// This class is for Embedded Attribute
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
