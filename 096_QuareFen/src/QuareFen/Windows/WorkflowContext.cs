/*
 * Stores workflow values by key, with keys compared ignoring case.
 */
using QuareFen.Core.Contracts;

namespace QuareFen.Windows;

public class WorkflowContext : IWorkflowContext
{
    private readonly Dictionary<string, object> properties = new(StringComparer.OrdinalIgnoreCase);

    public void Set<T>(string key, T value)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            throw new ArgumentNullException(nameof(key), "Context key cannot be null or whitespace.");
        }
        
        // An existing key is overwritten, and null is stored as a null entry.
        this.properties[key] = value!;
    }

    public bool TryGet<T>(string key, out T value)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            value = default!;
            return false;
        }
        
        // The type test fails for a stored null or for a different type; a boxed int stored under
        // "Count" is found by TryGet<int>("count") but not by TryGet<long>("count").
        if (this.properties.TryGetValue(key, out var storedValue) && storedValue is T typedValue)
        {
            value = typedValue;
            return true;
        }

        value = default!;
        return false;
    }
}
