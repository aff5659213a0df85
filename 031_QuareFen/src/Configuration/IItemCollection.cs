using System.Collections.Generic;

namespace QuareFen.Configuration;

/// <summary>
/// A collection kept in the settings store; items of a settings interface type are proxies over the store.
/// </summary>
public interface IItemCollection<T> : ICollection<T>
{
}
