/*
 * View model behind the About page of the file menu. The constructor builds the child view models
 * for libraries used, what's new and account info, and keeps the language, analytics tracker and
 * update status provider for later use. Read-only properties build the display text for version,
 * platform, application name and update status when they are read. Each time the page is activated
 * it records a page view, refreshes the update status binding and loads the what's-new content. A
 * single command opens the privacy policy page.
 */
using QuareFen.Constants;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Utils;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.About;
using MiraLor.Controls.FileMenuWindow.About.ViewModels;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.DialogServices;
using MiraLor.NewFeatures;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor
{
    public class FileMenuAboutViewModel : FileMenuItem
    {
        private const string PrivacyPolicyUrl = "https://www.vendor.example/en-us/privacy-policy/";

        private readonly string language;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
        private readonly IPackageUpdateStatusProvider packageUpdateStatusProvider;

        private DelegateCommand openPrivacyPolicyUrlCommand;

        public FileMenuAboutViewModel(
            IUpdateChannelStore updateChannelStore,
            Func<IBetaChannelViewModel> betaChannelViewModel,
            WhatIsNewFeatures whatIsNew,
            ILibrariesUsedProvider librariesUsedProvider,
            string language,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            INavigationAnalyticsTracker navigationAnalyticsTracker,
            IPackageUpdateStatusProvider packageUpdateStatusProvider,
            AboutFileMenuItemLabels labels)
            : base("About", labels.AutomationId, labels.TitleResourceKey)
        {
            // One dialog service instance is shared by the libraries-used and what's-new view
            // models, so both open their dialogs through the same service.
            var commonDialogService = new CommonDialogService();

            LibrariesUsedViewModel = new LibrariesUsedViewModel(commonDialogService, librariesUsedProvider);
            WhatIsNewViewModel = new WhatIsNewViewModel(whatIsNew, commonDialogService);
            AccountInfoViewModel = new AccountInfoViewModel(updateChannelStore, betaChannelViewModel, applicationModeService);
            this.language = language;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
            // This is the only dependency checked here: a null update status provider throws
            // ArgumentNullException at construction. Every other argument is stored or passed on
            // as given.
            this.packageUpdateStatusProvider = packageUpdateStatusProvider ?? throw new ArgumentNullException(nameof(packageUpdateStatusProvider));
            ApplicationMode = applicationMode;
            // Must run in the constructor, because OpenPrivacyPolicyUrlCommand returns the field
            // directly and would be null before this call.
            InitCommands();
        }

        public ICommand OpenPrivacyPolicyUrlCommand
        {
            get { return openPrivacyPolicyUrlCommand; }
        }

        public WhatIsNewViewModel WhatIsNewViewModel
        {
            get;
            private set;
        }

        public LibrariesUsedViewModel LibrariesUsedViewModel
        {
            get;
            private set;
        }

        public AccountInfoViewModel AccountInfoViewModel { get; private set; }

        public string ApplicationVersion
        {
            get
            {
                // Joins the localized prefix and the version with one space, so a prefix "Version"
                // and a version "1.2.3" give "Version 1.2.3".
                string prefix = SharedStrings.FileMenuAboutVersion;
                string version = ApplicationUtils.GetApplicationVersion();
                return prefix + " " + version;
            }
        }

        public string BinaryPlatform
        {
            get
            {
                // Appends "-bit" to the result of GetPlatform, so a result of 64 gives "64-bit". A
                // new BinaryPlatform is created on every read.
                return new BinaryPlatform().GetPlatform() + "-bit";
            }
        }

        public string ApplicationName
        {
            // The short name is looked up from EldaNix.ApplicationID each time the property is
            // read.
            get { return GetShortApplicationName(EldaNix.ApplicationID); }
        }
        public IApplicationModeViewModel ApplicationMode { get; }

        public bool AreAutomaticUpdatesEnabled
        {
            // Read live from the provider on each get. Nothing here raises a change notification
            // for it.
            get { return packageUpdateStatusProvider.AreAutomaticUpdatesEnabled; }
        }

        public string AutomaticUpdateStatus
        {
            get
            {
                // Only two states are shown: pending restart, or up to date.
                if (!packageUpdateStatusProvider.IsUpdatePendingRestart)
                {
                    return SharedStrings.FileMenuAboutUpToDate;
                }

                return SharedStrings.FileMenuAboutUpdatePendingRestart;
            }
        }

        protected override void OnActivate()
        {
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "About", "About");
            // AutomaticUpdateStatus is computed on read, so raising this notification makes bound
            // views fetch the current pending-restart state on each activation.
            RaisePropertyChanged(nameof(AutomaticUpdateStatus));
            // Loads the what's-new content for the language given at construction, on every
            // activation.
            WhatIsNewViewModel.InitializeWhatIsNew(language);
        }

        private string GetShortApplicationName(ApplicationID applicationID)
        {
            // Any ApplicationID without a case below keeps this value, so the property returns an
            // empty string.
            string label = string.Empty;
            switch (applicationID)
            {
                case ApplicationID.Documents:
                    label = InternationalStrings.DocumentsShortApplicationName;
                    break;
                case ApplicationID.PDF:
                    label = InternationalStrings.PDFOfficeSuiteShortApplicationName;
                    break;
                case ApplicationID.PDF_Extra:
                    label = InternationalStrings.PDFExtraShortApplicationName;
                    break;
                case ApplicationID.Slides:
                    label = InternationalStrings.SlidesShortApplicationName;
                    break;
                case ApplicationID.Sheets:
                    label = InternationalStrings.SheetsShortApplicationName;
                    break;
                case ApplicationID.Mail:
                    label = InternationalStrings.MailShortApplicationName;
                    break;
            }

            return label;
        }

        private void InitCommands()
        {
            // No CanExecute delegate is passed, so Prism treats the command as always executable.
            openPrivacyPolicyUrlCommand = new DelegateCommand(OpenPrivacyPolicyUrl);
        }

        private void OpenPrivacyPolicyUrl()
        {
            // Hands the fixed privacy policy address from the constant to UriUtils.OpenSafe.
            UriUtils.OpenSafe(PrivacyPolicyUrl);
        }
    }
}
