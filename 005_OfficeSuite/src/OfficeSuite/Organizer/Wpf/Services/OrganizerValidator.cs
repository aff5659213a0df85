/*
 * Validates recipient view models and reports a failure as false plus a Notification built from
 * localized caption and message strings. Group recipients are expanded into their email addresses
 * through the application, and those addresses are checked with MailValidation. Each method first
 * sets the notification to null, so a caller gets null whenever validation passes.
 */
using System.Collections.Generic;
using System.Linq;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Services;

class OrganizerValidator : IOrganizerValidator
{
    private readonly IApplication application;
    protected readonly ILocalizationService localization;

    public OrganizerValidator(IApplication application, ILocalizationService localization)
    {
        this.application = application;
        this.localization = localization;
    }

    public bool ValidateAllRecipients(IEnumerable<RecipientViewModel> recipients, out Notification? notification)
    {
        notification = null;
        bool isValid = true;
        // Both flags rely on All returning true for an empty sequence. With no Email-type
        // recipients, the first flag is true, and with no valid Group recipients, the second is
        // true. So an empty recipient list fails this check.
        bool areGroupsInvalid = recipients.Where(r => r.RecipientType == RecipientType.Email).All(x => !x.IsValid);
        bool areFieldsInvalid = recipients.Where(x => x.RecipientType == RecipientType.Group && x.IsValid).SelectMany(x => application.GetGroupEmailAddresses(x.Account, x.Id.Value)).All(x => !MailValidation.IsValidEmailAddress(x.Address));

        // Validation fails only when both conditions hold: every Email-type recipient is invalid,
        // and no address in any valid group passes MailValidation.
        if ((areGroupsInvalid && areFieldsInvalid) == true)
        {
            notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_AllRecipientsAreInvalidMessage);
            isValid = false;
        }

        return isValid;
    }

    public bool ValidateAnyInvalidRecipient(IEnumerable<RecipientViewModel> recipients, out Notification? notification)
    {
        notification = null;
        bool isValid = true;
        bool areGroupsInvalid = recipients.Any(r => r.IsValid == false);
        // Unlike the first check, group recipients are expanded whether or not they are valid. A
        // group with no addresses counts as invalid, just like a group containing a malformed
        // address.
        bool areFieldsInvalid = recipients.Where(x => x.RecipientType == RecipientType.Group).Select(x => application.GetGroupEmailAddresses(x.Account, x.Id.Value)).Any(x => x.Any() == false || x.Any(c => !MailValidation.IsValidEmailAddress(c.Address)));

        if ((areGroupsInvalid || areFieldsInvalid) == true)
        {
            notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_InvalidRecipientMessage);
            isValid = false;
        }

        return isValid;
    }
}
