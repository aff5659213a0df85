/*
 * Keeps the current user and raises SubscriptionTypeChanged on the UI dispatcher whenever
 * BrivoVia's ApplicationMode reports a property change. Each such event carries the user's
 * SubscriptionType, read when the dispatcher runs the invoke.
 */
using System;
using System.ComponentModel;
using MiraLor.BrivoVia;
using OfficeSuite.Mail.Common.Interfaces;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class OfficeSuiteUserManager : IUserManager
    {
        private IUser user;

        private readonly IDispatcher uiDispatcher;

        public OfficeSuiteUserManager(IDispatcher uiDispatcher)
        {
            User = new OfficeSuiteUser();

            BrivoVia.Instance.ApplicationMode.PropertyChanged += Instance_PropertyChanged;
            this.uiDispatcher = uiDispatcher;
        }

        public IUser User
        {
            get { return user; }
            private set { user = value; }
        }

        /// <summary>
        /// Fires for any property of ApplicationMode and does not filter by name, so several
        /// changes in a row raise several events.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            uiDispatcher.InvokeAsync(() => SubscriptionTypeChanged?.Invoke(this, new SubscriptionTypeChangedEventArgs { SubscriptionType = User.SubscriptionType }));
        }

        public event EventHandler<SubscriptionTypeChangedEventArgs> SubscriptionTypeChanged;
    }
}
