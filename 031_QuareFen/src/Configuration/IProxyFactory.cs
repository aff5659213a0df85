namespace QuareFen.Configuration;

/// <summary>
/// Object that creates interface implementations.
/// </summary>
public interface IProxyFactory
{
    /// <summary>
    /// Returns an implementation of <typeparamref name="T"/> interface.
    /// </summary>
    /// <typeparam name="T">The interface type.</typeparam>
    /// <returns>
    /// An instance of <typeparamref name="T"/> interface.
    /// </returns>
    T Create<T>()
      where T : class;
}
