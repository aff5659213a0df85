/*
 * Holds one AccountItem, set in the constructor and exposed read-only as Message.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Core;

public class LoadOptions
{
    public LoadOptions(AccountItem message)
    {
        Message = message;
    }

    public AccountItem Message { get; }
}
