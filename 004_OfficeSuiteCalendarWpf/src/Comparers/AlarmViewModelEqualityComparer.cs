using System.Collections.Generic;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;

namespace OfficeSuite.Calendar.Wpf.Comparers;

/// <summary>
/// Two alarms are the same when they remind of the same occurrence of the same event of one account: the set of alarms
/// then holds each reminder once, however often it is triggered.
/// </summary>
public class AlarmViewModelEqualityComparer : IEqualityComparer<AlarmViewModel>
{
    public bool Equals(AlarmViewModel x, AlarmViewModel y)
    {
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        return x != null && y != null
            && Equals(x.Configuration.Account, y.Configuration.Account)
            && x.ComponentIdentifier == y.ComponentIdentifier
            && x.FolderId == y.FolderId
            && x.EventId == y.EventId
            && x.EventRecurrenceId == y.EventRecurrenceId;
    }

    public int GetHashCode(AlarmViewModel obj)
    {
        unchecked
        {
            return (obj.EventId.GetHashCode() * 397) ^ obj.EventRecurrenceId.GetHashCode();
        }
    }
}
