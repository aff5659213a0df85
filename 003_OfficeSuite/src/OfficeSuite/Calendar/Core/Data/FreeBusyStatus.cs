/*
 * Free/busy levels with explicit values, from Free at 0 up to Busy at 3.
 */
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Data;

public enum FreeBusyStatus
{
    Free = 0,
    BusyTentative = 1,
    BusyUnavailable = 2,
    Busy = 3
}
