/*
 * Declares two asynchronous recipient searches that honour cancellation: one searches within a
 * given account and reports which recipient type it serves, the other takes the recipient type as
 * an argument and no account.
 */
using System.Threading;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Interfaces
{
    public interface IRecipientSource
    {
        Task<IEnumerable<AccountRecipient>> SearchAsync(Account account, string text, CancellationToken cancellationToken);

        RecipientType RecipientSourceType { get; }
    }

    public interface IRecipientSuggestions
    {
        Task<IEnumerable<AccountRecipient>> SearchAsync(string text, RecipientType recipientType, CancellationToken cancellationToken);
    }   
}
