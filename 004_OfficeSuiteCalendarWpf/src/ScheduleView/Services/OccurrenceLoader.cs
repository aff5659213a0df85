/*
 * Loads occurrences for a date range from every user account that has a calendar. The per-account
 * queries run in parallel on the thread pool and their results are concatenated. The occurrence
 * factory then turns the results into Occurrence objects after dispatcher access has been checked.
 * Access is checked on entry, before creation, and again in the finally block.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;

namespace OfficeSuite.Calendar.Wpf.ScheduleView.Services;

internal class OccurrenceLoader : IOccurrenceLoader
{
    private readonly IApplication application;
    private readonly IOccurrenceFactory occurrenceFactory;
    private readonly IDispatcher dispatcher;
    private readonly ILogger logger;

    public OccurrenceLoader(IApplication application, IOccurrenceFactory occurrenceFactory, IDispatcher dispatcher, ILogger logger)
    {
        this.application = application;
        this.occurrenceFactory = occurrenceFactory;
        this.dispatcher = dispatcher;
        this.logger = logger;
    }

    public async Task<IEnumerable<Occurrence>> LoadAsync(DateOnly start, DateOnly end, bool loadFromAllFolders, bool forceReadOnly)
    {
        try
        {
            // The finally block repeats this check once the awaited work has finished, including
            // when it throws.
            dispatcher.VerifyAccess();

            var occurrenceInfos = await LoadFromDatabaseAsync(start, end, loadFromAllFolders);
            return CreateOccurrences(occurrenceInfos, forceReadOnly);
        }
        finally
        {
            dispatcher.VerifyAccess();
        }
    }

    private async Task<IReadOnlyList<OccurrenceInfo>> LoadFromDatabaseAsync(DateOnly start, DateOnly end, bool loadFromAllFolders)
    {
        var tasks = new List<Task<IReadOnlyList<OccurrenceInfo>>>();

        using (new PerformanceMonitor(logger, "ScheduleViewDataContext: LoadFromDatabaseAsync"))
        {
            foreach (Account account in application.UserAccounts)
            {
                var calendarAccount = application.GetAccount<ICalendarAccount>(account);
                if (calendarAccount != null)
                {
                    // DayNumber times TicksPerDay gives the tick count at that day's midnight, and
                    // end + 1 carries the range to the following midnight. When start equals end,
                    // the range spans exactly one day.
                    tasks.Add(Task.Run(() => calendarAccount.Occurrences.GetOccurrenceInfos(start.DayNumber * TimeSpan.TicksPerDay, (end.DayNumber + 1) * TimeSpan.TicksPerDay, loadFromAllFolders)));
                }
            }

            await Task.WhenAll(tasks);
        }

        // Results keep the order in which accounts were queried. If any query failed, awaiting
        // WhenAll has already rethrown before this line.
        return tasks.SelectMany(x => x.Result).ToList();
    }

    private IEnumerable<Occurrence> CreateOccurrences(IReadOnlyList<OccurrenceInfo> occurrenceInfos, bool forceReadOnly)
    {
        // Occurrences are built only after every background query has completed.
        dispatcher.VerifyAccess();

        using (new PerformanceMonitor(logger, "ScheduleViewDataContext: CreateOccurrences"))
        {
            return occurrenceFactory.CreateOccurrences(occurrenceInfos, forceReadOnly);
        }
    }
}
