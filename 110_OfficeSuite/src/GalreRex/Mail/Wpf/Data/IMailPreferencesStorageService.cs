/*
 * Looks up mail preferences through an indexer keyed by account id and folder id.
 */
namespace GalreRex.Mail.Wpf.Data
{
    public interface IMailPreferencesStorageService
    {
        MailPreferences this[int accountId, int folderId] { get; }
    }
}
