
namespace OfficeSuite.Calendar.Core.Sync.Services.Data.Options;

/// <summary>
/// Options that are used in the Main Domain where we have no dependency to the <see cref="SendEmailOptions"/> in <see cref="IClientDatasetService"/>,
/// but also in <see cref="OfficeSuite.Calendar.Core.Sync.Services.Data.BackwardDependency.IDatasetService"/>.
/// </summary>
public class DeleteOptions
{
    /// <summary>
    /// Whether the delete sends notification mail.
    /// </summary>
    public SendEmailOptions SendEmailOptions { get; set; }
    /// <summary>
    /// Whether observers are notified of the deletion.
    /// </summary>
    public bool RaiseEvent { get; set; }
}
