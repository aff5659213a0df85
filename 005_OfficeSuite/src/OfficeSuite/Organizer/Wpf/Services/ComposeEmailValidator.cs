/*
 * Email validator that extends the shared organizer validator with a subject check.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Services;

internal class ComposeEmailValidator : OrganizerValidator, IComposeEmailValidator
{
    public ComposeEmailValidator(IApplication application, ILocalizationService localization) : base(application, localization)
    {
    }

    /// <summary>
    /// Returns true with a null notification for a usable subject. A null, empty or whitespace-only
    /// subject returns false and sets a dialog notification carrying the invalid-subject message.
    /// </summary>
    public bool ValidateSubject(string subject, out Notification notification)
    {
        notification = null;

        bool result = true;
        if (string.IsNullOrWhiteSpace(subject))
        {
            notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_InvalidSubjectMessage);
            result = false;
        }

        return result;
    }
}
