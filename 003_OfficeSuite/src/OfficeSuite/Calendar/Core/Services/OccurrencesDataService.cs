/*
 * Reads occurrence summaries from the event store for a time window given in local ticks, passing
 * the query both UTC and local bounds.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System;
using OfficeSuite.Calendar.Storage.Persistance;

namespace OfficeSuite.Calendar.Core.Services;

internal class OccurrencesDataService : IOccurrencesDataService
{
    private readonly ICalendarAccountDbContext dbContext;

    public OccurrencesDataService(ICalendarAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public IReadOnlyList<OccurrenceInfo> GetOccurrenceInfos(long startTicks, long endTicks, bool loadFromAllFolders)
    {
        // Both bounds are read as local ticks and converted to UTC. The original local ticks are
        // passed along unchanged, together with the all-folders switch.
        var startDateTimeUtc = new DateTime(startTicks).FromLocalToUtcTimeZone();
        var endDateTimeUtc = new DateTime(endTicks).FromLocalToUtcTimeZone();
        return dbContext.Events.GetOccurrenceInfos(startDateTimeUtc.Ticks, endDateTimeUtc.Ticks, startTicks, endTicks,
            loadFromAllFolders);
    }
}
