/*
 * Contract for tracking application activities: list all of them or only the given types, dismiss
 * all of them, and raise events when one is added or the collection becomes empty.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Core
{
    public interface IApplicationActivityTracker
    {
        IEnumerable<ActivityInfo> GetActivities();
        IEnumerable<ActivityInfo> GetActivities(params ActivityType[] types);

        void DismissAll();

        event EventHandler<ActivityAddedEventArgs> ActivityAdded;
        event EventHandler ActivitiesCollectionEmpty;
    }
}
