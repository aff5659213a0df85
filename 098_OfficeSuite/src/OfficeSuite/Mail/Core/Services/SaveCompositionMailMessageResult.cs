using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// The outcome of saving a message being composed: whether it was saved, and the message it was
/// saved as.
/// </summary>
public class SaveCompositionMailMessageResult
{
    public SaveCompositionMailMessageResult(bool successfull, AccountItem accountMessage)
    {
        Successfull = successfull;
        AccountMessage = accountMessage;
    }

    public bool Successfull { get; }

    public AccountItem AccountMessage { get; }
}
