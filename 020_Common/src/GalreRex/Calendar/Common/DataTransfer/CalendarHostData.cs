/*
 * Holds a calendar server's connection requirements, capabilities and account type as mutable
 * properties, left null or false until set.
 */
using OfficeSuite.Calendar.Common.Enums;

namespace OfficeSuite.Calendar.Common.DataTransfer;

public class CalendarHostData
{
    public string CalendarHost { get; set; }
    public bool RequiresDomain { get; set; }
    public bool RequiresCredentials { get; set; }
    public bool SupportsOAuth { get; set; }
    public bool SupportsFolderManipulation { get; set; }
    public CalendarAccountType ServerType { get; set; }
}
