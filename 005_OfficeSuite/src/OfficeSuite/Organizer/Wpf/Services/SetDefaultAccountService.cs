/*
 * Lets the user make a mail account the application's default, but only on a premium subscription.
 * Non-premium users are sent to the upgrade command instead, and the method returns without
 * changing anything. Premium users are asked to confirm through the supplied interaction request.
 * The account is assigned only when the answer is Yes. Any exception along the way is logged and
 * not rethrown, so the task awaited by callers completes normally.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using QuareFen.Localization.Resources;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.Wpf.Services
{
    public class SetDefaultAccountService : ISetDefaultAccountService
    {
        private readonly IUserManager userManager;
        private readonly IApplication application;
        private readonly ILogger logger;
        private readonly IUpgrader upgrader;
        private readonly IDialogsService dialogsService;

        public SetDefaultAccountService(IUserManager userManager, IApplication application, ILogger logger,
            IUpgrader upgrader, IDialogsService dialogsService)
        {
            this.userManager = userManager;
            this.application = application;
            this.logger = logger;
            this.upgrader = upgrader;
            this.dialogsService = dialogsService;
        }

        /// <summary>
        /// This is read again on every access, so a change to the subscription applies on the next
        /// call. Any subscription type other than Premium counts as non-premium.
        /// </summary>
        private bool IsPremium => userManager.User.SubscriptionType == SubscriptionType.Premium;

        /// <summary>
        /// There are three ways out without changing the default: the user is not premium, the
        /// dialog answer is not Yes, or an exception is caught.
        /// </summary>
        public async Task SetDefault(IMailAccount account, 
            InteractionRequest<Notification, MessageBoxResult> interaction)
        {
            try
            {
                if (!IsPremium)
                {
                    try
                    {
                        // The non-premium path ends here whether or not the command throws, so the
                        // account is never assigned on this call, even if the upgrade succeeds.
                        upgrader.GoPremiumCommand.Execute(TriggeredBySource.Other);
                        return;
                    }
                    catch
                    {
                        // Better to show an unknown error dialog than to crash
                        dialogsService.ShowGenericErrorDialog();
                        return;
                    }
                }

                // calculate dialog message
                var dialogText =
                    string.Format(OfficeStrings.OSM_SetAsDefaultAccountDialogText, account.MailAddress)
                        .InsertNewLines();
                // The caption and the formatted message, which contains the account's mail
                // address, are wrapped into one notification for the interaction request.
                var notification = new Notification(InternationalStrings.OSM_DialogCaption, dialogText);

                // Awaits the user's answer. Any result other than Yes leaves the default account
                // unchanged.
                var result = await interaction.RaiseAsync(notification);

                // if Yes
                if (result == MessageBoxResult.Yes)
                {
                    // Stores account.Account rather than the IMailAccount passed in.
                    application.DefaultAccount = account.Account;
                }
            }
            catch (Exception e)
            {
                // The error is only logged, so the returned task completes normally even after a
                // failure.
                logger.LogError(e);
            }
        }
    }
}
