/*
 * Returns occurrence infos within a tick range, optionally drawn from all folders.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface IOccurrencesDataService
{
    IReadOnlyList<OccurrenceInfo> GetOccurrenceInfos(long startTicks, long endTicks, bool loadFromAllFolders);
}
