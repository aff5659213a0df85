/*
 * Scheduling methods a mail can carry, plus an Unknown value.
 */
namespace OfficeSuite.Mail.Wpf.Enums;

public enum ScheduleMailMethod
{
    Request,
    Cancel,
    Reply,
    Add,
    Counter,
    DeclineCounter,
    Unknown
}
