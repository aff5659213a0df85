/*
 * Keeps one account status string, UserText, in step with the application's license mode and
 * update channel. The constructor computes it once, then subscribes to the channel store's
 * UpdateChannelChanged and the mode's ModeChanged events. Both handlers recompute the text through
 * GetUserText, and Prism's SetProperty raises change notification only when the new string
 * differs. Dispose detaches both handlers, guarded by a flag so that repeat calls do nothing.
 */
using System;
using QuareFen.Configuration.Installer;
using QuareFen.Data;
using QuareFen.Localization.Resources;
using QuareFen.Monetization;
using QuareFen.Monetization.Premium;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.ViewModels;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class AccountInfoViewModel : AccountViewModel
    {
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly IApplicationMode applicationMode;

        private bool _disposed;

        #region Fileds

        private string _userText;

        #endregion

        #region Properties

        public UpgradeButtonViewModel UpgradeButtonVM
        {
            // The getter reads this from EldaNix.CurrentMSApp on every access instead of keeping
            // its own reference.
            get { return EldaNix.CurrentMSApp.UpgradeButtonVM; }
        }
        public string UserText
        {
            get { return _userText; }
            private set { SetProperty(ref _userText, value); }
        }

        #endregion

        #region Constructor

        public AccountInfoViewModel(IUpdateChannelStore updateChannelStore,
            Func<IBetaChannelViewModel> betaChannelViewModel,
            IApplicationMode applicationMode)
            : base(betaChannelViewModel)
        {
            this.updateChannelStore = updateChannelStore;
            this.applicationMode = applicationMode;
            // The text is set before the handlers are attached, so the property holds a value even
            // if neither event ever fires.
            UserText = GetUserText();
            this.updateChannelStore.UpdateChannelChanged += OnUpdateChannelSettingsChanged;
            this.applicationMode.ModeChanged += ApplicationMode_ModeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the handlers are never removed twice.
            if (_disposed)
                return;

            // The handlers are detached only on the explicit disposing path, not when the argument
            // is false.
            if (disposing)
            {
                updateChannelStore.UpdateChannelChanged -= OnUpdateChannelSettingsChanged;
                applicationMode.ModeChanged -= ApplicationMode_ModeChanged;
            }

            _disposed = true;
        }
        #endregion

        #region Private methods

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            UserText = GetUserText();
        }

        /// <summary>
        /// Ultimate takes precedence over Premium, and Premium over the free tier; the beta channel
        /// changes the text only for Premium and free users. For example, a free user in view mode
        /// on the beta channel gets AccountFreeBetaUserText, because beta overrides the view-mode
        /// text.
        /// </summary>
        private string GetUserText()
        {
            string userText;
            // The channel is queried on each call, so both event paths see the current channel.
            bool isBeta = updateChannelStore.GetUpdateChannel().IsBetaChannel();

            if (applicationMode.IsUltimate)
            {
                userText = SharedStrings.AccountUltimateUserText;
            }
            else if (applicationMode.IsPremium)
            {
                userText = isBeta ? SharedStrings.AccountPremiumBetaUserText : SharedStrings.AccountPremiumUserText;
            }
            else
            {
                if (applicationMode.ViewMode.IsViewMode)
                {
                    userText = isBeta ? SharedStrings.AccountFreeBetaUserText : SharedStrings.FileMenu_Account_ViewModeText;
                }
                else
                {
                    userText = isBeta ? SharedStrings.AccountFreeBetaUserText : SharedStrings.AccountFreeUserText;
                }
            }

            return userText;
        }

        /// <summary>
        /// This handler recomputes through the same method as the mode handler, so the two triggers
        /// cannot produce different texts.
        /// </summary>
        private void OnUpdateChannelSettingsChanged(object sender, EventArgs e)
        {
            UserText = GetUserText();
        }
        #endregion
    }
}
