using System;

namespace OfficeSuite.Organizer.Common;

/// <summary>
/// A stretch of time from Start to End, as an occurrence or a working-hours block covers it.
/// </summary>
public readonly record struct DateTimeSpan(DateTime Start, DateTime End);
