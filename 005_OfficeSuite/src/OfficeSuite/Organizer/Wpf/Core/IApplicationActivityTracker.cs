/*
 * Contract for an activity tracker. Callers can list all activities, list them by type, count
 * them, clear one type and list failed outbox messages. Events fire as activities and failed
 * outbox entries are added or removed.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IApplicationActivityTracker
{
    IEnumerable<ActivityInfo> GetActivities();

    /// <summary>
    /// Calling GetActivities() with no arguments binds to the parameterless overload, not to this
    /// one with an empty array.
    /// </summary>
    IEnumerable<ActivityInfo> GetActivities(params ActivityType[] types);

    int GetActivitiesCount();

    void Clear(ActivityType activityType);

    event EventHandler<ActivityAddedEventArgs> ActivityAdded;

    /// <summary>
    /// Removal events use the same ActivityAddedEventArgs type as addition events, so one handler
    /// signature fits both.
    /// </summary>
    event EventHandler<ActivityAddedEventArgs> ActivityRemoved;

    IEnumerable<AccountItem> GetFailedOutboxMessages();

    event EventHandler<ActivityAddedEventArgs> FailedOutboxMessageActivityAdded;

    event EventHandler<ActivityAddedEventArgs> FailedOutboxMessageActivityRemoved;
}
