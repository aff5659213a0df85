using System;
using ULongRange = OfficeSuite.Mail.Wpf.CollectionView.Groups.ULongRange;

namespace OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;

/// <summary>
/// The data of a group header row (VirtualItem.Data of a level 0 item): what its header text is
/// made from.
/// </summary>
public sealed class DateGroup(DateGroupType type, DateTime date)
{
    public DateGroupType Type { get; } = type;

    /// <summary>
    /// The first day of the group, local time.
    /// </summary>
    public DateTime Date { get; } = date;
}

public sealed class SizeGroup(SizeGroupType type)
{
    public SizeGroupType Type { get; } = type;
}

public sealed class SizeRange(SizeGroupType type, ULongRange range)
{
    public SizeGroupType Type { get; } = type;

    public ULongRange Range { get; } = range;
}

public sealed class StringGroup(string text)
{
    public string Text { get; } = text;
}

public sealed class BooleanGroup(bool boolean)
{
    public bool Boolean { get; } = boolean;
}

public sealed class EnumGroup(int intValue)
{
    public int IntValue { get; } = intValue;
}
