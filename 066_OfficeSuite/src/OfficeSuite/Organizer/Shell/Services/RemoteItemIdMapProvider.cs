/*
 * Finds the remote item id map for one account item. It fetches the account part that matches the
 * item type (mail, calendar or contacts) and asks that part's own RemoteItemIdMapProvider. Any
 * other item type throws ArgumentException. When the account has no part of that type, the result
 * is null.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.Shell.Services
{
    internal class RemoteItemIdMapProvider : IRemoteItemIdMapProvider
    {
        private readonly IApplication application;

        public RemoteItemIdMapProvider(IApplication application)
        {
            this.application = application;
        }

        public RemoteItemIdMap GetRemoteItemIdMap(AccountItem accountItem, AccountItemType accountItemType)
        {
            IAccount account;
            RemoteItemIdMap result = null;

            if (accountItemType == AccountItemType.Mail)
            {
                account = application.GetAccount<IMailAccount>(accountItem.Account);
            }
            else if (accountItemType == AccountItemType.Calendar)
            {
                account = application.GetAccount<ICalendarAccount>(accountItem.Account);
            }
            else if (accountItemType == AccountItemType.Contacts)
            {
                account = application.GetAccount<IContactsAccount>(accountItem.Account);
            }
            else
            {
                throw new ArgumentException($"AccountItemType {accountItemType} is not supported!");
            }

            if (account != null)
            {
                // The item's Id is cast to ulong, the key type that the per-account provider
                // takes.
                result = account.RemoteItemIdMapProvider.GetRemoteItemIdMap((ulong)accountItem.Id);
            }

            return result;
        }
    }
}
