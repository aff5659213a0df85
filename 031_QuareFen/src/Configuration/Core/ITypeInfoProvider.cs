using System.Collections.Generic;

namespace QuareFen.Configuration.Core;

/// <summary>
/// The provider for type information.
/// </summary>
public interface ITypeInfoProvider
{
    /// <summary>
    /// Gets information about the specified type.
    /// </summary>
    /// <param name="type">The interface type.</param>
    /// <returns>Instance of <see cref="TypeInfo"/> or <see langword="null"/>.</returns>
    TypeInfo? GetTypeInfo(System.Type type);

    /// <summary>
    /// Returns the property info of the specified type.
    /// </summary>
    /// <param name="type">The interface type.</param>
    /// <returns>The interface property info.</returns>
    IEnumerable<Box.PropertyInfo> GetPropertyInfo(System.Type type);
}
