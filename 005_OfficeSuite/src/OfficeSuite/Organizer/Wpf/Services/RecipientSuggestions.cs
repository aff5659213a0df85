/*
 * Collects recipient suggestions for every user account, searching local sources first and then
 * remote sources under a 1.5-second limit. The results are merged, ignored addresses are dropped,
 * one entry is kept per address through the account filter, and the list is sorted by relevance to
 * the search text. The continuation is scheduled with
 * TaskScheduler.FromCurrentSynchronizationContext, so SearchAsync must be called on a thread that
 * has a synchronization context, such as the WPF UI thread.
 */
using System.Threading.Tasks;

using QuareFen.Core.Contracts.Interfaces;

using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.Wpf.Services;

/// <summary>
/// A local service class for grouping all sources of recipient suggestions
/// </summary>
internal class RecipientSuggestions : IRecipientSuggestions
{
    private readonly ILogger logger;
    private readonly IApplication application;
    private readonly IEnumerable<IRecipientSource> recipientSources;
    private readonly IEnumerable<IRemoteRecipientSource> remoteRecipientSources;

    private readonly IAccountRecipientFilter filter;

    public RecipientSuggestions(
            ILogger logger,
            IApplication application,
            IEnumerable<IRecipientSource> recipientSources,
            IEnumerable<IRemoteRecipientSource> remoteRecipientSources,
            IAccountRecipientFilter filter
        )
    {
        this.logger = logger;
        this.application = application;
        this.recipientSources = recipientSources;
        this.remoteRecipientSources = remoteRecipientSources;
        this.filter = filter;
    }

    /// <summary>
    /// Builds the search tasks from a container of searching resources
    /// </summary>
    /// <param name="text">The search text</param>
    /// <param name="recipientType">The recipient source type to select</param>
    /// <param name="recipientSources">The container of searching resources</param>
    /// <returns>An enumeration of tasks</returns>
    private IEnumerable<Task<IEnumerable<AccountRecipient>>> GetTasks(string text, RecipientType recipientType, IEnumerable<IRecipientSource> recipientSources, CancellationToken cancellationToken)
    {
        // This is a lazy iterator: no search starts until Task.WhenAll enumerates it. Accounts are
        // ordered by Id so that tasks are created in a stable order.
        foreach (var account in application.UserAccounts.OrderBy(a => a.Id))
        {
            // A source is selected when all of its RecipientSourceType flags are set in
            // recipientType, following the semantics of Enum.HasFlag.
            var selectedSources = recipientSources.Where(r => recipientType.HasFlag(r.RecipientSourceType));
            foreach (var selectedSource in selectedSources)
            {
                yield return selectedSource.SearchAsync(account, text, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Aggregator for all sources of search
    /// </summary>
    /// <param name="text">The search text</param>
    /// <param name="recipientType">The recipient source type to select</param>
    /// <returns>An empty task, or a container of emails</returns>
    public Task<IEnumerable<AccountRecipient>> SearchAsync(string text, RecipientType recipientType, CancellationToken cancellationToken)
    {
        var comparer = new AccountRecipientComparer(text);
        var tasks = GetTasks(text, recipientType, this.recipientSources, cancellationToken);

        // The ignored list is read once, at call time, before any search completes.
        var ignoredEmailAddresses = application.GetIgnoredEmailAddresses();

        return Task.WhenAll(tasks).ContinueWith<Task<IEnumerable<AccountRecipient>>>(
                async t =>
                {
                    var emailAddresses = new List<AccountRecipient>();
                    // If the caller cancelled, local results are discarded. The remote stage still
                    // runs, but with an already-cancelled linked token, so its results are not
                    // added either. t.Result rethrows if any local search faulted, and because
                    // this happens outside the try block, the returned task faults.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // First add local items to suggestions list
                        emailAddresses = t.Result.SelectMany(r => r).ToList();
                    }

                    // Secondly add remote items to suggestions list
                    try
                    {
                        // Remote searches stop at whichever comes first: the 1.5-second timeout or
                        // the caller's cancellation. Both token sources are disposed only after
                        // the awaited continuation finishes.
                        using (var remoteCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(1.5)))
                        using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(remoteCancellationTokenSource.Token, cancellationToken))
                        {
                            var remoteTasks = GetTasks(text, recipientType, this.remoteRecipientSources, linkedTokenSource.Token);

                            await Task.WhenAll(remoteTasks).ContinueWith(t =>
                            {
                                // The token is checked before t.Result is read, so cancelled or
                                // timed-out remote tasks are never read. A faulted remote task
                                // throws here; the exception surfaces through the await and is
                                // logged below.
                                if (!linkedTokenSource.Token.IsCancellationRequested)
                                {
                                    emailAddresses.AddRange(t.Result.SelectMany(r => r).ToList());
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Remote failures are logged and swallowed, so the local suggestions are
                        // still returned.
                        this.logger.LogError(ex);
                    }

                    // Grouping by address lets FilterGroup reduce the candidates from several
                    // accounts to one entry per address. The comparer, built from the search text,
                    // sets the final order.
                    return emailAddresses
                        .Where(r => !ignoredEmailAddresses.Contains(r.GetRecipientAddress()))
                        .GroupBy(r => r.GetRecipientAddress())
                        .Select(g => this.filter.FilterGroup(g))
                        .OrderBy(m => m, comparer).AsEnumerable();
                }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
    }
}
