#nullable enable
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    /// <summary>
    /// Pairs each tracked value of a settings page with the writer that stores it, and on saving
    /// runs, in the order they were added, the writers of the values that changed.
    /// </summary>
    public class SourceUpdater
    {
        private readonly List<KeyValuePair<IChangeTracking, Func<object, CancellationToken, Task>>> updaters = new();

        public void Add(IChangeTracking changeTracking, Func<object, CancellationToken, Task> updateSource)
        {
            updaters.Add(new KeyValuePair<IChangeTracking, Func<object, CancellationToken, Task>>(changeTracking, updateSource));
        }

        public async Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            foreach (var updater in updaters)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (updater.Key.IsChanged)
                {
                    await updater.Value(context, cancellationToken);
                }
            }
        }
    }
}
