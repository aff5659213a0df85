/*
 * Collects a paste's outcome: pending tasks, per-calendar event counts and names of missing
 * calendars. All lists start empty and success starts true.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

internal class CalendarPasteResult
{
    public List<Task> PasteTasks { get; set; } = new List<Task>();

    public bool PasteExecutedSuccessfully { get; set; } = true;

    public List<int> PastedEventsCounter { get; set; } = new List<int>();

    public List<string> MissingCalendars { get; set; } = new List<string>();
}
