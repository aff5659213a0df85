/*
 * Settable prefix type, text and date-time format string for labeling a time.
 */
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Models;
public class RelativeDateTimePrefix
{
    public RelativeDateTimePrefixType Type { get; set; }

    public string Value { get; set; }

    public string Format { get; set; }
}
