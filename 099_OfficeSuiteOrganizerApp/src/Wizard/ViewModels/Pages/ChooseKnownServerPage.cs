/*
 * Wizard page view model where the user picks a mail provider from a fixed list. The selection
 * command stores the provider and advances. On the forward transition, server-related context
 * settings are reset and rebuilt for that provider. Other switches to manual setup. On-premise
 * Exchange is marked known without OAuth. The Microsoft 365 Exchange and Graph providers get mail,
 * calendar and contacts settings from their services. All remaining providers are matched to host
 * data through a domain from the provider-type service. Going back clears the flag showing that
 * the server was chosen by hand.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Organizer.Common.Enums;
using Prism.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Setup;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class ChooseKnownServerPage : AccountPageViewModel
    {
        public ChooseKnownServerPage(IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context, ILogger logger, 
            ILocalizationService localization, IDispatcher dispatcher, IHelpService helpService, IAccountHostDataProvider accountHostDataProvider,
            IServerProviderTypeService serverProviderTypeService,
            Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory,
            IExchangeAccountWizardContextService exchangeAccountWizardContextService,
            IGraphAccountWizardContextService graphAccountWizardContextService) : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.accountHostDataProvider = accountHostDataProvider;
            this.serverProviderTypeService = serverProviderTypeService;
            this.accountWizardConnectionProviderFactory = accountWizardConnectionProviderFactory;
            this.exchangeAccountWizardContextService = exchangeAccountWizardContextService;
            this.graphAccountWizardContextService = graphAccountWizardContextService;

            // The command parameter is nullable; OnProviderSelected reads its Value directly.
            ProviderSelectedCommand = new DelegateCommand<ServerProviderType?>(x => OnProviderSelected(x).Forget(logger));
        }

        public ICommand ProviderSelectedCommand { get; }
        private ServerProviderType ServerProviderType { get; set; }

        /// <summary>
        /// Only records the provider and calls Next; the context is updated in
        /// OnTransitioningToNextPageAsync, which reads the stored value.
        /// </summary>
        public Task OnProviderSelected(ServerProviderType? accountProvider)
        {
            ServerProviderType = accountProvider!.Value;

            return Next();
        }

        /// <summary>
        /// Mail, calendar and contacts settings are cleared first, so values from an earlier choice
        /// or an earlier detection cannot remain with the new provider. The method always allows
        /// the transition.
        /// </summary>
        protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            context.ServerProviderType = ServerProviderType;
            context.MailSettings = null;
            context.CalendarHostData = null;
            context.ContactsHostData = null;
            context.IsServerManuallySelected = true;

            if (ServerProviderType == ServerProviderType.Other)
            {
                context.ManualSetup = true;
            }
            else if (ServerProviderType == ServerProviderType.OnPremiseExchange)
            {
                // Marks the server as known without OAuth, and fills no settings on this page.
                context.IsKnownServer = true;
                context.IsOAuth = false;
            }
            else if (ServerProviderType == ServerProviderType.Microsoft365Exchange)
            {
                context.IsKnownServer = true;
                context.IsOAuth = true;

                exchangeAccountWizardContextService.SetMailSettings(context, context.IsOAuth);
                exchangeAccountWizardContextService.SetCalendarAndContactsSettings(context, context.IsOAuth);
            }
            else if (ServerProviderType == ServerProviderType.Microsoft365Graph)
            {
                context.IsKnownServer = true;
                context.IsOAuth = true;

                graphAccountWizardContextService.SetMailSettings(context, context.IsOAuth);
                graphAccountWizardContextService.SetCalendarAndContactsSettings(context, context.IsOAuth);
            }
            else
            {
                // When the provider has no domain, no host data is looked up and the mail,
                // calendar and contacts settings stay null.
                var domain = serverProviderTypeService.GetDomainByServerProviderType(ServerProviderType);
                if (domain != null)
                {
                    // Lookups use an address built from the domain, so a domain host gives
                    // hostdata@host. Mail settings, calendar host data and a connection settings
                    // provider for that address are set only when a match exists. Contacts host
                    // data is looked up by the bare domain either way.
                    var hostDataDomainName = "hostdata@" + domain;
                    var hostData = accountHostDataProvider.GetHostDataMatch(hostDataDomainName);
                    if (hostData is not null)
                    {
                        context.MailSettings = hostData.MailHostData.ToPair();
                        context.CalendarHostData = hostData.CalendarHostData;
                        context.ConnectionSettingsProvider = accountWizardConnectionProviderFactory(new EmailAddress(hostDataDomainName), hostData.MailHostData?.ToPair());
                    }

                    context.ContactsHostData = accountHostDataProvider.GetContactsHostDataMatch(domain);
                }

                // In this branch, providers not listed here do not have IsOAuth assigned, so they
                // keep whatever value the context already held.
                if (ServerProviderType == ServerProviderType.Aol
                    || ServerProviderType == ServerProviderType.Microsoft365Exchange
                    || ServerProviderType == ServerProviderType.Microsoft365Graph
                    || ServerProviderType == ServerProviderType.Yahoo
                    || ServerProviderType == ServerProviderType.Gmail
                    || ServerProviderType == ServerProviderType.OutlookHotmail)
                {
                    context.IsOAuth = true;
                }
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Clears the manual-choice flag that the forward transition set, then lets the base handle
        /// the backward move.
        /// </summary>
        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            context.IsServerManuallySelected = false;
            base.OnTransitioningToPreviousPage(context);
        }

        protected readonly IAccountHostDataProvider accountHostDataProvider;
        private readonly IServerProviderTypeService serverProviderTypeService;
        private readonly Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsProvider> accountWizardConnectionProviderFactory;
        private readonly IExchangeAccountWizardContextService exchangeAccountWizardContextService;
        private readonly IGraphAccountWizardContextService graphAccountWizardContextService;
    }
}
