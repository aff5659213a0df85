/*
 * Permile provider that never yields a value: every overload returns -1 immediately and ignores
 * the timeout, matching the value PermileProvider returns when its lock wait fails.
 */
namespace QuareFen.Windows.ABTests
{
    /// <summary>
    /// Provider for testing purposes
    /// </summary>
    public class NullPermileProvider : IPermileProvider
    {
        public int Provide(int timeoutMs = 1000)
        {
            return -1;
        }

        public Task<int> ProvideAsync()
        {
            return Task.FromResult(-1);
        }

        public Task<int> ProvideAsync(int timeoutMs)
        {
            return Task.FromResult(-1);
        }
    }
}
