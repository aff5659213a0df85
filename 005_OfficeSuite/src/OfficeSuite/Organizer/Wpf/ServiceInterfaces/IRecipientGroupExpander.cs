/*
 * Expands a recipient that stands for a group into the e-mail addresses of its members.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IRecipientGroupExpander
    {
        IEnumerable<IEmailAddress> ExpandRecipientGroup(RecipientViewModel recipient);
    }
}
