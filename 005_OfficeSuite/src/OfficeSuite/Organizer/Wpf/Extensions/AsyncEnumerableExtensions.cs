using Dasync.Collections;
using System.Threading;

namespace OfficeSuite.Organizer.Wpf.Extensions;

/// <summary>
/// Extension methods for asynchronous enumerables.
/// </summary>
public static class AsyncEnumerableExtensions
{
    /// <summary>
    /// Asynchronously iterates over all elements in the provided asynchronous enumerable and applies the specified action to each element.
    /// </summary>
    /// <param name="enumerable">The asynchronous enumerable to iterate over.</param>
    /// <param name="action">The action to perform on each element of the sequence.</param>
    /// <param name="cancellationToken">A cancellation token to monitor for cancellation requests.</param>
    /// <returns>A task that represents the asynchronous iteration operation.</returns>
    public static async Task ForEachAsyncEx(this IAsyncEnumerable enumerable, Action<object> action, CancellationToken cancellationToken = default(CancellationToken))
    {
        using (var enumerator = enumerable.GetAsyncEnumerator(cancellationToken))
        {
            // The token is passed only to GetAsyncEnumerator, so cancellation depends on the
            // enumerator honouring it; the loop itself never checks it. The action runs
            // synchronously, one element at a time, in sequence order.
            while (await enumerator.MoveNextAsync())
            {
                action(enumerator.Current);
            }
        }
    }
}
