/*
 * Navigation direction for the schedule view: none, previous or next.
 */
namespace OfficeSuite.Calendar.Wpf.ScheduleView
{
    public enum Direction
    { None, Previous, Next }
} //namespace OfficeSuite.Calendar.Wpf.ScheduleView
