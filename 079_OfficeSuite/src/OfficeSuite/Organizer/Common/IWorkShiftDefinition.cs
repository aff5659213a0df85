/*
 * Returns the work shift that applies to a given calendar date.
 */
using System;

namespace OfficeSuite.Organizer.Common;

public interface IWorkShiftDefinition
{
    WorkShift GetWorkShift(DateOnly date);
}
