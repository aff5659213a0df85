/*
 * Members are numbered from 1, so the default value 0 matches no member.
 */
namespace OfficeSuite.Calendar.Wpf.Enums;

public enum ScheduleViewViewDefinitionType
{
    OneDay = 1,
    WorkWeek = 2,
    Week = 3,
    Month = 4,
    Next7Days = 5,
}
