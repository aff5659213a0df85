
namespace OfficeSuite.Calendar.Core.Sync.Services.Data.Options;

/// <summary>
/// Options that are used in the Main Domain where we have no dependency to the <see cref="SendEmailOptions"/> in <see cref="IClientDatasetService"/>,
/// but also in <see cref="OfficeSuite.Calendar.Core.Sync.Services.Data.BackwardDependency.IDatasetService"/>.
/// </summary>
public class InsertOptions
{
    /// <summary>
    /// Whether the insert sends invitation mail.
    /// </summary>
    public SendEmailOptions SendEmailOptions { get; set; }
    /// <summary>
    /// Whether reminders are computed for the inserted events.
    /// </summary>
    public bool CalculateReminders { get; set; }
    /// <summary>
    /// Whether observers are notified of the insert.
    /// </summary>
    public bool RaiseEvent { get; set; }
}
