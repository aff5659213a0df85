/*
 * Collects activity records raised by the application and exposes them to callers on the
 * dispatcher thread. The handler is subscribed in the constructor, and each record is tagged with
 * the sending account's mail address before it is stored. ActivityAdded fires after each append,
 * and DismissAll empties the store and then raises ActivitiesCollectionEmpty. Every access first
 * calls VerifyAccess, so the list is touched from one thread only and has no lock.
 */
using System.Collections.Generic;
using System.Linq;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Messages;
using System;

namespace GalreRex.Mail.Wpf.Core
{
	public class ApplicationActivityTracker : IApplicationActivityTracker
	{
		private readonly IApplication application;
		private readonly IDispatcher dispatcher;
		private readonly List<ActivityInfo> activities = new List<ActivityInfo>();

		public ApplicationActivityTracker(IApplication application, IDispatcher dispatcher)
		{
			this.application = application;
			this.dispatcher = dispatcher;
			this.application.ActivityEvent += this.ActivityEventHandler;
		}

		public event EventHandler<ActivityAddedEventArgs> ActivityAdded;

		public event EventHandler ActivitiesCollectionEmpty;

		private void ActivityEventHandler(object sender, ActivityInfo activityInfo)
		{
			this.dispatcher.VerifyAccess();
			// A sender that is not an IMailAccount leaves MailAddress null.
			activityInfo.MailAddress = (sender as IMailAccount)?.MailAddress;
			this.activities.Add(activityInfo);
			this.ActivityAdded?.Invoke(this, new ActivityAddedEventArgs { ActivityInfo = activityInfo });
		}

		public IEnumerable<ActivityInfo> GetActivities()
		{
			this.dispatcher.VerifyAccess();
			// Returns the list itself, not a copy, so callers see later additions and a
			// DismissAll.
			return this.activities;
		}

		public IEnumerable<ActivityInfo> GetActivities(params ActivityType[] types)
		{
			this.dispatcher.VerifyAccess();
			// A null array means no filter; an empty array matches nothing.
			if (types == null)
			{
				return this.activities;
			}

			// Where is deferred, so the filter runs against the list as it stands when the result
			// is enumerated.
			return this.activities.Where(a => types.Contains(a.Type));
		}

		public void DismissAll()
		{
			this.dispatcher.VerifyAccess();
			this.activities.Clear();
			this.ActivitiesCollectionEmpty?.Invoke(this, EventArgs.Empty);
		}
	}
}
