/*
 * Tracks activity records. Callers can read all of them or only those of given types, dismiss them
 * all, and get events when one is added or when the collection becomes empty.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Messages;
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core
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
