/*
 * Thin wrapper over a dictionary that maps keys of type T to service providers, exposing only
 * lookup, add, membership test, remove and indexed access.
 */
using System.Collections.Generic;
using OfficeSuite.DependencyInjection;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Organizer.Shell.Data;

internal class ServiceProviderMap<T>
{
    private Dictionary<T, IServiceProvider> dictionary = new();

    public bool TryGetValue(T key, out IServiceProvider value)
    {
        return dictionary.TryGetValue(key, out value);
    }

    public void Add(T key, IServiceProvider value)
    {
        // Throws if the key is already present; use the indexer setter to replace an existing
        // provider.
        dictionary.Add(key, value);
    }

    public bool ContainsKey(T key)
    {
        return dictionary.ContainsKey(key);
    }

    public bool Remove(T key)
    {
        return dictionary.Remove(key);
    }

    public IServiceProvider this[T t]
    {
        get => dictionary[t];
        set => dictionary[t] = value;
    }
}
