/*
 * Final wizard page: when shown, it completes the account setup and then offers three choices:
 * going to the inbox, adding another account, or adding a calendar account. PageShownAsync fills
 * the display flags from the context, runs FinishAsync under the loading operation, and in a
 * finally step sets CanGoToInbox. Both NextCommand and GoToInboxCommand depend on that flag. Going
 * back is blocked by CanGoBack returning false and by a throwing OnTransitioningToPreviousPage. On
 * Next, the calendar choice is copied into the context.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Commands;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class FinishPage : AccountPageViewModel
    {
        private bool canGoToInbox;
        private string emailAddress;
        private bool canAddAnotherAccount;
        private bool canAddCalendarAccount;
        private bool addCalendarAccount;
        private bool calendarAccountAddedExplicitly;
        private readonly IApplication application;

        public FinishPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService,
            IApplication application)
            : base(router, context, logger, localization, dispatcher, helpService)
        {
            // The command delegates are synchronous, so each async handler is started through
            // Forget with the logger instead of being awaited.
            AddAnotherAccountCommand = new PremiumFeatureCommand(
                new DelegateCommand(() => AddAnotherAccountAsync().Forget(logger)),
                "Add Multiple Accounts");

            // The second delegate is the can-execute check; the CanGoToInbox setter re-queries it
            // when the flag changes.
            GoToInboxCommand = new DelegateCommand(() => GoToInboxAsync().Forget(logger), () => CanGoToInbox);

            AddCalendarAccountCommand = new DelegateCommand(() => AddCalendarAccountAsync().Forget(logger));

            this.application = application;
        }

        public ICommand AddAnotherAccountCommand { get; private set; }

        public DelegateCommand GoToInboxCommand { get; private set; }

        public DelegateCommand AddCalendarAccountCommand { get; private set; }

        public bool CanGoToInbox
        {
            get => canGoToInbox;
            set
            {
                // SetProperty returns true only on a real change, so the commands are re-queried
                // only then.
                if (SetProperty(ref canGoToInbox, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                    GoToInboxCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string EmailAddress
        {
            get => emailAddress;
            private set => SetProperty(ref emailAddress, value);
        }

        public bool AddCalendarAccount
        {
            get => addCalendarAccount;
            set => SetProperty(ref addCalendarAccount, value);
        }

        public bool CanAddCalendarAccount
        {
            get => canAddCalendarAccount;
            set => SetProperty(ref canAddCalendarAccount, value);
        }

        public bool CanAddAnotherAccount
        {
            get => canAddAnotherAccount;
            set => SetProperty(ref canAddAnotherAccount, value);
        }

        public bool CalendarAccountAddedExplicitly
        {
            get => calendarAccountAddedExplicitly;
            set => SetProperty(ref calendarAccountAddedExplicitly, value);
        }

        public Task AddAnotherAccountAsync()
        {
            // Delegates to RestartWizard on the base class.
            return RestartWizard();
        }

        private Task GoToInboxAsync()
        {
            return Next();
        }

        private Task AddCalendarAccountAsync()
        {
            // Set before Next so OnTransitioningToNextPageAsync copies true into the context.
            AddCalendarAccount = true;
            return Next();
        }

        protected override bool NextCommandCanExecute()
        {
            // Next stays disabled until PageShownAsync's finally step sets CanGoToInbox.
            return CanGoToInbox;
        }

        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            // True only when the calendar action was chosen, since PageShownAsync and
            // OnTransitioningBackToThisPage reset the flag to false.
            context.AddExplicitCalendarAccount = AddCalendarAccount;

            return Task.FromResult(true);
        }

        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            throw new System.NotSupportedException("Not allowed");
        }

        protected internal override async Task PageShownAsync(AccountWizardContext context)
        {
            try
            {
                // True only if a calendar account was requested and calendar host data actually
                // exists.
                CalendarAccountAddedExplicitly = context.AddExplicitCalendarAccount && context.CalendarHostData != null;
                AddCalendarAccount = false;
                // Another account may be added while fewer than 9 exist: 8 accounts gives true, 9
                // gives false.
                CanAddAnotherAccount = application.UserAccounts.Count() < 9;
                // Offered only when no calendar host is set yet, the account is not OAuth, and the
                // calendar step was not skipped.
                CanAddCalendarAccount = context.CalendarHostData == null &&
                                        !context.IsOAuth &&
                                        !context.SkipCalendarAccount;
                EmailAddress = context.MailPersonalData.EmailAddress;

                await LoadingOperationAsync(FinishAsync);
            }
            finally
            {
                // Runs even if FinishAsync throws, so the inbox and Next commands become usable.
                // The exception still propagates, and base.PageShownAsync is then skipped.
                CanGoToInbox = true;
            }

            await base.PageShownAsync(context);
        }

        protected internal override void OnTransitioningBackToThisPage(AccountWizardContext context)
        {
            CalendarAccountAddedExplicitly = context.AddExplicitCalendarAccount && context.CalendarHostData != null;
            AddCalendarAccount = false;
            // Can only turn the offer off: once a calendar account was added explicitly, it stays
            // off, and it is never turned back on here.
            CanAddCalendarAccount = CanAddCalendarAccount && !CalendarAccountAddedExplicitly;
        }

        protected override bool CanGoBack()
        {
            return false;
        }
    }
}
