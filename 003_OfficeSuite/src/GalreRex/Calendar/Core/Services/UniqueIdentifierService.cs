/*
 * Builds the resource identifier for a new calendar component, an .ics name derived from the
 * component id and chosen by account kind. Remote accounts nest it under the folder's remote id,
 * and local accounts nest it under the account email address, or use the bare id when there is no
 * address.
 */
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Organizer.Core.Extensions;

namespace OfficeSuite.Calendar.Core.Services
{
    public class UniqueIdentifierService : IUniqueIdentifierService
    {
        private readonly IApplication application;
        private readonly Account account;
        private readonly IAccountEmailAddressService accountEmailAddressService;

        public UniqueIdentifierService(IApplication application, Account account, IAccountEmailAddressService accountEmailAddressService)
        {
            this.application = application;
            this.account = account;
            this.accountEmailAddressService = accountEmailAddressService;
        }

        public string GenerateUniqueIdentifier(string componentId, Folder folder)
        {
            // A null or empty componentId throws InvalidOperationException, not ArgumentException.
            if (string.IsNullOrEmpty(componentId))
            {
                throw new InvalidOperationException("Cannot generate UniqueIdentifier without componentId.");
            }

            var accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();

            string identifier;

            // Only this remote branch reads folder, so folder may be null for local accounts but
            // not otherwise; an account that the application cannot resolve counts as remote.
            if (!IsCurrentAccountLocal())
            {
                identifier = folder.RemoteId.UrlCombine(componentId) + ".ics";
            }
            else if (string.IsNullOrEmpty(accountEmailAddress))
            {
                // For example, componentId abc with no email address gives abc.ics.
                identifier = componentId + ".ics";
            }
            else
            {
                identifier = accountEmailAddress.UrlCombine(componentId) + ".ics";
            }

            return identifier;
        }

        private bool IsCurrentAccountLocal()
        {
            var account = this.application.GetAccount<ICalendarAccount>(this.account);
            if (account is null)
            {
                return false;
            }

            return account.CalendarAccountType == CalendarAccountType.Local;
        }
    }
}
