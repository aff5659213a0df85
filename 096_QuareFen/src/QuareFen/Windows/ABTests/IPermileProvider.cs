/*
 * Declares a provider of an int value, read synchronously with a 1000 ms default timeout or
 * asynchronously with or without an explicit timeout.
 */
using System.Threading.Tasks;

namespace QuareFen.Windows.ABTests;

public interface IPermileProvider
{
    int Provide(int timeoutMs = 1000);
    Task<int> ProvideAsync();
    Task<int> ProvideAsync(int timeoutMs);
}
