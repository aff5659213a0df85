/*
 * Models a working day split into equal grid cells and converts between cell positions and dates.
 * The constructor snaps the configured hours to whole cells, recognizes shifts that run past
 * midnight, and sets the derived values that the other methods read. RoundDate and
 * RoundDateInterval pull a date into working time, skipping Saturday and Sunday when weekends are
 * excluded. GetIntervalAtDate and GetValueAtInterval first snap through RoundDateInterval, then
 * count cells between two dates or step cells from an anchor.
 */
using System;
using QuareFen.Diagnostics;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class DateService
    {
        public DateService(TimeSpan workdayStart, TimeSpan workdayEnd, TimeSpan gridCellTimeSpan, bool includeWeekends)
        {
            // An end at or before the start means the next day, so 22:00-06:00 becomes
            // 22:00-30:00, which is a night shift.
            if (workdayEnd <= workdayStart)
            {
                workdayEnd += TimeSpan.FromDays(1);
            }

            // Rounds the start down to a whole cell, so 08:10 with 30-minute cells becomes 08:00;
            // a zero cell size makes this and the later divisions throw.
            TimeSpan newWorkdayStart = new TimeSpan(
                workdayStart.Ticks - (workdayStart.Ticks % gridCellTimeSpan.Ticks));
            WorkdayStart = newWorkdayStart;

            long remainingTicks = workdayEnd.Ticks - newWorkdayStart.Ticks;
            // Ceiling division counts the cells that cover the span from start to end; for
            // example, 08:00-17:00 with 1-hour cells gives 9.
            long uiRestrictedWorkDayEndTicks = (remainingTicks + gridCellTimeSpan.Ticks - 1) / gridCellTimeSpan.Ticks;
            // Keeps the cells within one day: with 7-hour cells from 00:00 to 23:00, 4 cells (28
            // hours) drop to 3 and the end becomes 21:00.
            if (uiRestrictedWorkDayEndTicks * gridCellTimeSpan.Ticks > TimeSpan.TicksPerDay)
            {
                --uiRestrictedWorkDayEndTicks;
            }

            WorkdayEnd = newWorkdayStart + new TimeSpan(uiRestrictedWorkDayEndTicks * gridCellTimeSpan.Ticks);
            WorkdayDuration = WorkdayEnd - WorkdayStart;

            if (WorkdayDuration >= TimeSpan.FromDays(1))
            {
                WorkdayStart = TimeSpan.Zero;
                WorkdayEnd = TimeSpan.FromDays(1);
                WorkdayDuration = WorkdayEnd - WorkdayStart;
            }

            // The end's clock time drops the extra day, so 30:00 gives 06:00; only an end past 24
            // hours counts as a night shift.
            WorkdayEndTimeOfDay = new TimeSpan(WorkdayEnd.Ticks % TimeSpan.TicksPerDay);
            IsNightShift = WorkdayEnd > TimeSpan.FromDays(1);

            GridCellTimeSpan = gridCellTimeSpan;
            IncludeWeekends = includeWeekends;

            IntervalsDuringAWorkDay = (WorkdayDuration.Ticks + gridCellTimeSpan.Ticks - 1) / gridCellTimeSpan.Ticks;
            LastIntervalTimeOfDay = new TimeSpan((WorkdayEnd - GridCellTimeSpan).Ticks % TimeSpan.TicksPerDay);
            HasRolloverIntervals = (WorkdayEnd - GridCellTimeSpan).Ticks >= TimeSpan.TicksPerDay;
        }

        public long IntervalsDuringAWorkDay { get; }
        public TimeSpan WorkdayStart { get; }
        public TimeSpan WorkdayEnd { get; }
        public TimeSpan GridCellTimeSpan { get; }
        public TimeSpan WorkdayDuration { get; }
        public bool IncludeWeekends { get; }
        public TimeSpan WorkdayEndTimeOfDay { get; }
        public bool IsNightShift { get; }
        public TimeSpan LastIntervalTimeOfDay { get; }
        public bool HasRolloverIntervals { get; }

        /// <summary>
        /// Moves a date outside working time to the next workday start (forward) or to one tick
        /// before the previous workday end (backward), and keeps dates that are already inside. The
        /// weekend pass runs on the result of the hours pass, so with 08:00-17:00 a Friday 18:00
        /// going forward moves to Saturday 08:00 and then to Monday 08:00.
        /// </summary>
        public DateTime RoundDate(DateTime dateTime, bool forward)
        {
            var roundedDate = dateTime;
            // TimeOfDay stays under a day, so this branch is taken only when WorkdayEnd is at most
            // 24 hours, never in a night shift. With 08:00-17:00, Tuesday 18:30 becomes Wednesday
            // 08:00 forward or Tuesday 16:59:59.9999999 backward.
            if (roundedDate.TimeOfDay >= WorkdayEnd)
            {
                if (forward)
                {
                    roundedDate = roundedDate.Date.AddDays(1).Add(WorkdayStart);
                }
                else
                {
                    roundedDate = roundedDate.Date.Add(WorkdayEnd).AddTicks(-1);
                }
            }
            else if (roundedDate.TimeOfDay < WorkdayStart)
            {
                if (IsNightShift && roundedDate.TimeOfDay < WorkdayEndTimeOfDay)
                {
                    // In night shifts the workday Start might be after midnight so we need to be more permissive for the intervals
                }
                else
                {
                    if (forward)
                    {
                        roundedDate = roundedDate.Date.Add(WorkdayStart);
                    }
                    else
                    {
                        // In a 22:00-06:00 shift the previous day's end is 30 hours after its
                        // midnight, so 12:00 backward becomes 05:59:59.9999999 the same morning.
                        roundedDate = roundedDate.Date.AddDays(-1).Add(WorkdayEnd).AddTicks(-1);
                    }
                }
            }

            if (!IncludeWeekends)
            {
                if (roundedDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    // In a night shift, a Saturday time up to the end clock time stays where it
                    // is.
                    if (roundedDate.TimeOfDay > WorkdayEndTimeOfDay || !IsNightShift)
                    {
                        // Saturday starts before midnight thus start of monday will have the same numeric time of day as end of work day, so we need some preconditions
                        if (forward)
                        {
                            roundedDate = roundedDate.Date.AddDays(2).Add(WorkdayStart);
                        }
                        else
                        {
                            roundedDate = roundedDate.Date.AddDays(-1).Add(WorkdayEnd).AddTicks(-1);
                        }
                    }
                }
                else if (roundedDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    if (forward)
                    {
                        roundedDate = roundedDate.Date.AddDays(1).Add(WorkdayStart);
                    }
                    else
                    {
                        roundedDate = roundedDate.Date.AddDays(-2).Add(WorkdayEnd).AddTicks(-1);
                    }
                }

                // A night-shift Monday time before the start belongs to Sunday's unworked shift,
                // so it moves to Monday's start or back three days to Friday's shift end, which
                // falls on Saturday morning.
                if (roundedDate.DayOfWeek == DayOfWeek.Monday
                    && IsNightShift && roundedDate.TimeOfDay < WorkdayStart)
                {
                    if (forward)
                    {
                        roundedDate = roundedDate.Date.Add(WorkdayStart);
                    }
                    else
                    {
                        roundedDate = roundedDate.Date.AddDays(-3).Add(WorkdayEnd).AddTicks(-1);
                    }
                }
            }

            return roundedDate;
        }

        /// <summary>
        /// Snaps a date to its grid cell within working time. After the end it goes to the last
        /// cell's start, or to one tick before the end without clipping; before the start it goes
        /// to that day's start in either mode; inside working time it is floored to a cell only
        /// when clipping.
        /// </summary>
        public DateTime RoundDateInterval(DateTime dateTime, bool clipToNearestInterval = true)
        {
            var roundedDate = dateTime;

            if (roundedDate.TimeOfDay >= WorkdayEnd)
            {
                roundedDate = roundedDate.Date.Add(WorkdayEnd);
                if (clipToNearestInterval)
                {
                    roundedDate = roundedDate.Add(-GridCellTimeSpan);
                }
                else
                {
                    roundedDate = roundedDate.AddTicks(-1);
                }
            }
            else if (roundedDate.TimeOfDay < WorkdayStart
                && !(IsNightShift && roundedDate.TimeOfDay < WorkdayEndTimeOfDay))
            {
                roundedDate = roundedDate.Date.Add(WorkdayStart);
            }
            else if (clipToNearestInterval)
            {
                // Night-shift early hours give a negative offset and gain a day. With 22:00-06:00
                // and 1-hour cells, 03:30 gives -18:30, then 05:30, floored to 05:00; since 05:00
                // plus 22:00 reaches 24 hours, the base drops to -02:00 and the result is 03:00 on
                // the same date.
                var time = dateTime.TimeOfDay - WorkdayStart;

                if (time.Ticks < 0)
                {
                    DebugHelper.Assert(IsNightShift, "Should not happen unless in NightShift");
                    time += TimeSpan.FromDays(1);
                }

                long ticks = time.Ticks;
                ticks -= ticks % GridCellTimeSpan.Ticks;
                var roundingMakesItSmth = WorkdayStart;
                if (ticks + roundingMakesItSmth.Ticks >= TimeSpan.TicksPerDay)
                {
                    DebugHelper.Assert(IsNightShift, "Should not happen unless in NightShift");
                    roundingMakesItSmth -= TimeSpan.FromDays(1);
                }

                roundedDate = roundedDate.Date.Add(roundingMakesItSmth).AddTicks(ticks);
            }

            // Unlike RoundDate, this keeps the time while skipping weekends: Saturday 10:00
            // becomes Monday 10:00.
            if (!IncludeWeekends)
            {
                if (roundedDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    if (roundedDate.TimeOfDay > WorkdayEndTimeOfDay || !IsNightShift)
                    {
                        // Saturday starts before midnight thus start of monday will have the same numeric time of day as end of work day, so we need some preconditions
                        roundedDate = roundedDate.AddDays(2);
                    }
                }
                else if (roundedDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    roundedDate = roundedDate.AddDays(1);
                }

                // A night-shift Monday time before the start, such as Sunday 03:00 moved to Monday
                // 03:00, snaps to Monday's start.
                if (roundedDate.DayOfWeek == DayOfWeek.Monday
                    && IsNightShift && roundedDate.TimeOfDay < WorkdayStart)
                {
                    roundedDate = roundedDate.Date.Add(WorkdayStart);
                }
            }

            return roundedDate;
        }

        public DateTime GetValueAtNextInterval(DateTime date)
        {
            return GetValueAtInterval(date, 1);
        }

        public DateTime GetValueAtPreviousInterval(DateTime date)
        {
            return GetValueAtInterval(date, -1);
        }

        /// <summary>
        /// Counts working cells from anchor's cell to date's cell, negative when date is earlier.
        /// The result is the day gap between the two workday starts times IntervalsDuringAWorkDay,
        /// plus the gap between the in-day cell indexes. With 08:00-17:00 and 1-hour cells, Monday
        /// 10:00 (index 2) to Wednesday 09:00 (index 1) gives 2 * 9 - 1 = 17.
        /// </summary>
        public long GetIntervalAtDate(DateTime anchor, DateTime date)
        {
            DateTime roundedAnchor = RoundDateInterval(anchor);
            DateTime roundedDate = RoundDateInterval(date);

            var timeOfDayInTicks = roundedAnchor.TimeOfDay.Ticks - WorkdayStart.Ticks;
            if (timeOfDayInTicks < 0)
            {
                DebugHelper.Assert(IsNightShift, "Should only happen in night shifts but could happen if work day > whole day. Check the edge cases");
                timeOfDayInTicks += TimeSpan.TicksPerDay;
            }

            var anchorInterval = timeOfDayInTicks / GridCellTimeSpan.Ticks;

            timeOfDayInTicks = roundedDate.TimeOfDay.Ticks - WorkdayStart.Ticks;
            if (timeOfDayInTicks < 0 && IsNightShift)
            {
                timeOfDayInTicks += TimeSpan.TicksPerDay;
            }

            var dateInterval = timeOfDayInTicks / GridCellTimeSpan.Ticks;

            var anchorRestDuringInterval = roundedAnchor.Ticks - anchorInterval * GridCellTimeSpan.Ticks;
            var dayDifference =
                (roundedDate.Ticks - dateInterval * GridCellTimeSpan.Ticks - anchorRestDuringInterval)
                / TimeSpan.TicksPerDay;

            var intervalDifference = dateInterval - anchorInterval;
            // Removes two days for each weekend crossed. Going forward, dayOfWeek counts from
            // Monday; going back, it runs from -6 to 0 counted from Friday, or from Saturday in a
            // night shift, because the C# remainder keeps the dividend's sign. A Friday anchor (4)
            // and a Monday date give a gap of 3, and (3 + 4) / 7 = 1 weekend leaves 1 day.
            if (!IncludeWeekends)
            {
                int dayOfWeek;
                if (dayDifference >= 0)
                {
                    if (roundedAnchor.DayOfWeek == DayOfWeek.Sunday)
                    {
                        dayDifference++;
                    }

                    dayOfWeek = GetDayOfWeekStartingMonday(roundedAnchor.DayOfWeek);
                }
                else if (IsNightShift)
                {
                    dayOfWeek = (GetDayOfWeekStartingSaturday(roundedAnchor.DayOfWeek) - 7) % 7;
                }
                else
                {
                    dayOfWeek = (GetDayOfWeekStartingFriday(roundedAnchor.DayOfWeek) - 7) % 7;
                }

                dayDifference -= ((dayDifference + dayOfWeek) / 7) * 2;
            }

            return dayDifference * IntervalsDuringAWorkDay + intervalDifference;
        }

        /// <summary>
        /// Returns the start of the cell that lies interval working cells from anchor's cell,
        /// inverting GetIntervalAtDate; AddTicks carries an offset past 24 hours or below zero into
        /// the date. With 08:00-17:00 and 1-hour cells, Monday 10:00 (index 2) plus 8 gives 10,
        /// which is 1 day and cell 1, so the result is Tuesday 09:00.
        /// </summary>
        public DateTime GetValueAtInterval(DateTime anchor, long interval)
        {
            DateTime roundedAnchor = RoundDateInterval(anchor);
            var timeOfDay = roundedAnchor.TimeOfDay - WorkdayStart;
            if (timeOfDay.Ticks < 0)
            {
                DebugHelper.Assert(IsNightShift, "Should only happen in night shifts but could happen if work day > whole day. Check the edge cases");
                timeOfDay += TimeSpan.FromDays(1);
            }

            var anchorInterval = timeOfDay.Ticks / GridCellTimeSpan.Ticks;
            // Lowering the index by one workday less one cell makes the division below round down
            // instead of toward zero. With 9 cells, index 2 and step -3, the index becomes -6 and
            // the sum -9, giving -1 day and cell 0. The result is the previous day at 10:00 + 6
            // hours = 16:00, rather than 07:00 the same day.
            if (interval < 0)
            {
                // This is done because the day will always go after midnight and thus it will cross at least one day, even if the numeric difference is 0
                anchorInterval -= IntervalsDuringAWorkDay - 1;
            }

            var intervalSum = interval + anchorInterval;
            var days = intervalSum / IntervalsDuringAWorkDay;
            var timeRest = intervalSum % IntervalsDuringAWorkDay;
            var timeOffset = roundedAnchor.TimeOfDay.Ticks + (timeRest - anchorInterval) * GridCellTimeSpan.Ticks;

            // Adds two calendar days for every five working days crossed, using the same day
            // positions as GetIntervalAtDate; a Friday anchor (4) stepping 1 day gives (1 + 4) / 5
            // = 1 and lands on Monday.
            if (!IncludeWeekends)
            {
                bool isNonNegative = days >= 0;
                int dayOfWeek;
                if (isNonNegative)
                {
                    dayOfWeek = GetDayOfWeekStartingMonday(roundedAnchor.DayOfWeek);
                }
                else if (IsNightShift)
                {
                    dayOfWeek = (GetDayOfWeekStartingSaturday(roundedAnchor.DayOfWeek) - 7) % 7;
                }
                else
                {
                    dayOfWeek = (GetDayOfWeekStartingFriday(roundedAnchor.DayOfWeek) - 7) % 7;
                }

                if (IsNightShift)
                {
                    // In a night shift, a target exactly on a week boundary may fall on either
                    // side of midnight. Within checkDate, a nonzero remainder moves dayOfWeek one
                    // step so the quotient below becomes zero and no weekend is added. With no
                    // remainder, a day is shifted between timeOffset and days while keeping the
                    // same instant.
                    if ((days + dayOfWeek) % 5 == 0)
                    {
                        var checkDate = (days * IntervalsDuringAWorkDay) - anchorInterval;
                        if (isNonNegative)
                        {
                            if (roundedAnchor.TimeOfDay < WorkdayStart)
                            {
                                checkDate += IntervalsDuringAWorkDay;
                            }

                            if (interval <= checkDate)
                            {
                                if (timeRest != 0)
                                {
                                    dayOfWeek--;
                                }
                                else if (timeOffset < 0)
                                {
                                    timeOffset += TimeSpan.TicksPerDay;
                                    --days;
                                }
                            }
                        }
                        else
                        {
                            if (roundedAnchor.TimeOfDay > WorkdayEndTimeOfDay)
                            {
                                checkDate -= IntervalsDuringAWorkDay;
                            }

                            if (interval > checkDate)
                            {
                                if (timeRest != 0)
                                {
                                    dayOfWeek++;
                                }
                                else if (timeOffset > 0)
                                {
                                    timeOffset -= TimeSpan.TicksPerDay;
                                    ++days;
                                }
                            }
                        }
                    }
                }

                days += ((days + dayOfWeek) / 5) * 2;
            }

            return roundedAnchor.Date.AddDays(days).AddTicks(timeOffset);
        }

        /// <summary>
        /// Each helper shifts DayOfWeek (Sunday = 0) so that its named day becomes 0, for example
        /// Friday 5 + 2 = 7, which wraps to 0.
        /// </summary>
        private int GetDayOfWeekStartingFriday(DayOfWeek dayOfWeek)
        {
            return ((int)dayOfWeek + 2) % 7;
        }

        private int GetDayOfWeekStartingSaturday(DayOfWeek dayOfWeek)
        {
            return ((int)dayOfWeek + 1) % 7;
        }

        private int GetDayOfWeekStartingMonday(DayOfWeek dayOfWeek)
        {
            return ((int)dayOfWeek + 6) % 7;
        }

        private DateTime RoundToWeekday(DateTime dateTime, bool forward)
        {
            int dayOfWeek = GetDayOfWeekStartingMonday(dateTime.DayOfWeek);
            if (dayOfWeek > 4)
            {
                int daysToAdd = forward ? 7 - dayOfWeek : 4 - dayOfWeek;
                dateTime = dateTime.AddDays(daysToAdd);
            }

            return dateTime;
        }

        /// <summary>
        /// Rounds the start forward and the end backward into working time. If the result is
        /// inverted, or either rounded end passed the other original end, the period collapses to
        /// zero length at the rounded start; with 08:00-17:00, Tuesday 18:00-20:00 becomes
        /// Wednesday 08:00 at both ends.
        /// </summary>
        public DateTimePeriod NormalizePeriod(DateTimePeriod period)
        {
            DateTime normalizedStart = RoundDate(period.Start, true);
            DateTime normalizedEnd = RoundDate(period.End, false);
            if (normalizedEnd < normalizedStart ||
                normalizedStart > period.End ||
                normalizedEnd < period.Start)
            {
                normalizedEnd = normalizedStart;
            }

            return new DateTimePeriod(normalizedStart, normalizedEnd);
        }
    }
}
