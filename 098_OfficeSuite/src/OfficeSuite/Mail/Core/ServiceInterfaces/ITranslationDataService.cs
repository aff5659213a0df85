/*
 * Saves and reads per-message translations and switches a stored translation on or off.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface ITranslationDataService
{
    bool HasActiveTranslation(ulong messageId);

    MailMessageContentTranslation2 GetTranslation(ulong messageId);

    void SaveTranslatedContent(ulong messageId, string language, string subject, string content);

    bool DeactivateTranslation(ulong messageId);

    /// <summary>
    /// Takes the translation entity rather than a message id, and like DeactivateTranslation
    /// returns a bool.
    /// </summary>
    bool ActivateTranslation(MailMessageContentTranslation2 translation);

    string ReadTranslatedContent(ulong messageId);
}
