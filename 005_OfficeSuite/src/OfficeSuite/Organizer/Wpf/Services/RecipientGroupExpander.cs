using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using static MoreLinq.Extensions.DistinctByExtension;

namespace OfficeSuite.Organizer.Wpf.Services;

/// <summary>
/// Service designed to transform a Group <see cref="RecipientViewModel"/> into a comma delimited string of Emails
/// </summary>
internal class RecipientGroupExpander : IRecipientGroupExpander
{
    private readonly IApplication application;

    public RecipientGroupExpander(IApplication application)
    {
        this.application = application;
    }

    /// <summary>
    /// Transforms a group of Contacts into an Email stream
    /// </summary>
    /// <param name="recipient">A group Contact</param>
    /// <returns>An enumeration of email addresses, or empty if bad input</returns>
    public IEnumerable<IEmailAddress> ExpandRecipientGroup(RecipientViewModel? recipient)
    {
        var emailAddresses = new List<IEmailAddress>();
        if (
                recipient != null
                && recipient.IsValid
                && recipient.RecipientType.HasFlag(RecipientType.Group)
                && recipient.Account != null
            )
        {
            if (recipient.Id.HasValue)
            {
                var groupEmailAddresses = application.GetGroupEmailAddresses(recipient.Account, recipient.Id.Value);
                emailAddresses.AddRange(groupEmailAddresses);
            }
        }

        return emailAddresses.Where(x => !string.IsNullOrEmpty(x.Address)).DistinctBy(x => x.Address);
    }
}
