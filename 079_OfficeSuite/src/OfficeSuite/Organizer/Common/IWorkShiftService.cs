/*
 * Yields the working-hour spans for a date, as set by a work shift definition.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common;

public interface IWorkShiftService
{
    IEnumerable<DateTimeSpan> GetWorkingHours(IWorkShiftDefinition workShiftDefinition, DateOnly date);
}
