using System;
using System.Threading.Tasks;

namespace QuareFen.Configuration;

/// <summary>
/// Settings whose root is the interface <typeparamref name="T"/>, kept in a JSON file.
/// </summary>
public interface IJsonSettings<T> : IDisposable
    where T : class
{
    /// <summary>
    /// The settings as they stand, for reading.
    /// </summary>
    T ReadOnly { get; }

    /// <summary>
    /// Lets the action change the settings, then writes them to the file.
    /// </summary>
    void Open(Action<T> action);

    /// <summary>
    /// As <see cref="Open(Action{T})"/>; the factory makes new items for the settings' item collections.
    /// </summary>
    void Open(Action<IProxyFactory, T> action);

    /// <summary>
    /// As <see cref="Open(Action{T})"/>, writing the file on a worker thread.
    /// </summary>
    Task OpenAsync(Action<T> action);
}
