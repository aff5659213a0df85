using System.Collections.Generic;

namespace QuareFen.Configuration;

/// <summary>
/// Represents a list of property names.
/// </summary>
public interface IReadOnlyPropertyPath : IReadOnlyList<PathItem>
{
    /// <summary>
    /// Gets the lastly appended property in the <see cref="IReadOnlyPropertyPath"/>.
    /// </summary>
    public PathItem Property { get; }
}
