
namespace OfficeSuite.Calendar.Core.Sync.Services.Data.Options;

/// <summary>
/// Options that are used in the Main Domain where we have no dependency to the <see cref="SendEmailOptions"/> in <see cref="IClientDatasetService"/>,
/// but also in <see cref="IDatasetService"/>.
/// </summary>
public class UpdateOptions
{
    /// <summary>
    /// Whether the update sends mail; server-to-client updates always set DontSend.
    /// </summary>
    public SendEmailOptions SendEmailOptions { get; set; }
}
