/*
 * Builds the .ics resource name for a calendar component. Local calendar accounts use the account
 * email combined with the component id, or the bare id when there is no email; every other account
 * combines the folder's remote id with the component id.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;

public class CalDavUniqueIdentifierService(
    IApplication application,
    Account account,
    IAccountEmailAddressService accountEmailAddressService)
    : ICalDavUniqueIdentifierService
{
    private readonly IApplication application = application;
    private readonly Account account = account;
    private readonly IAccountEmailAddressService accountEmailAddressService = accountEmailAddressService;

    public string GenerateUniqueIdentifier(string componentId, string folderRemoteId)
    {
        if (string.IsNullOrEmpty(componentId))
        {
            // A null or empty component id throws here, before the email address is looked up.
            throw new InvalidOperationException("Cannot generate UniqueIdentifier without componentId.");
        }

        var accountEmailAddress = accountEmailAddressService.GetCurrentAccountEmailAddress();
        // For a local account with componentId "c1" and an empty email, the result is "c1.ics".
        // Otherwise UrlCombine joins the email or the folder remote id with "c1", and ".ics" is
        // appended.
        var uniqueIdentifier = IsCurrentAccountLocal()
            ? string.IsNullOrEmpty(accountEmailAddress) ? $"{componentId}.ics" : $"{accountEmailAddress.UrlCombine(componentId)}.ics"
            : $"{folderRemoteId.UrlCombine(componentId)}.ics";

        return uniqueIdentifier;
    }

    private bool IsCurrentAccountLocal()
    {
        var currentAccount = application.GetAccount<ICalendarAccount>(account);

        // If no calendar account is found, the check returns false, so the folder remote id branch
        // is used.
        return currentAccount != default && currentAccount.CalendarAccountType == CalendarAccountType.Local;
    }
}
