namespace GalreRex.Mail.Wpf.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Mail.Core;
    using Organizer.Common.Interfaces;
    using Organizer.Core;
    using Organizer.Core.Enums;
    using Organizer.Core.Messages;

    /// <summary>
    /// Track requested activities from modular pages. 
    /// </summary>
    public class ApplicationActivityTracker : IApplicationActivityTracker
    {
        #region Fields

        private readonly IMailApplication application;
        private readonly List<ActivityInfo> activities = new List<ActivityInfo>();
        private readonly IDispatcher dispatcher;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationActivityTracker" /> class.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public ApplicationActivityTracker(IMailApplication application, IDispatcher dispatcher)
        {
            this.application = application;
            this.dispatcher = dispatcher;
            application.ActivityEvent += this.ActivityEventHandler;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when [activity added].
        /// </summary>
        public event System.EventHandler<ActivityAddedEventArgs> ActivityAdded;
        
        /// <summary>
        /// Occurs when [activities collection empty].
        /// </summary>
        public event System.EventHandler ActivitiesCollectionEmpty;

        #endregion Events

        #region Methods

        /// <summary>
        /// Gets all activities.
        /// </summary>
        public IEnumerable<ActivityInfo> GetActivities()
        {
            // The list is returned live and unsynchronized, so callers must stay on the dispatcher
            // thread while enumerating it.
            this.dispatcher.VerifyAccess();

            return this.activities;
        }

        /// <summary>
        /// Gets the activities.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <returns><see cref="ActivityInfo"/> which contains the specified <see cref="ActivityType"/>.</returns>
        public IEnumerable<ActivityInfo> GetActivities(params ActivityType[] types)
        {
            this.dispatcher.VerifyAccess();

            // An explicit null array returns everything. An empty array matches nothing.
            if (types == null)
            {
                return this.activities;
            }

            return this.activities.Where(a => types.Contains(a.Type));
        }

        /// <summary>
        /// Dismisses all activities.
        /// </summary>
        public void DismissAll()
        {
            this.dispatcher.VerifyAccess();

            this.activities.Clear();
            // Raised even if the list was already empty.
            this.ActivitiesCollectionEmpty?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Activities the event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="activityInfo">The activity information.</param>
        private void ActivityEventHandler(object sender, ActivityInfo activityInfo)
        {
            // The account event must be raised on the dispatcher thread, otherwise VerifyAccess
            // throws.
            this.dispatcher.VerifyAccess();

            // MailAddress is null when the sender is not an IMailAccount.
            activityInfo.MailAddress = (sender as IMailAccount)?.MailAddress;

            this.activities.Add(activityInfo);
            this.ActivityAdded?.Invoke(this, new ActivityAddedEventArgs { ActivityInfo = activityInfo });
        }

        #endregion Methods
    }
}
