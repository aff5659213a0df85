/*
 * Persisted single sign state: an account id, a token string and the login kind.
 */
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.SingleSign
{
    [GenerateSettingsRepositoryExtensionMethods("ISingleSignSettings")]
    public interface ISingleSignSettings : ISettings
    {
        string AccountId { get; set; }
        string Token { get; set; }
        LoginKind LoginType { get; set; }
    }
}
