using System.Threading.Tasks;

namespace QuareFen.Wpf.Controls.Callouts;

/// <summary>
/// Queues prepared popups so they can be shown later, one active at a time by id.
/// </summary>
public interface IPendingPopupService : IPopupService<PendingPopupSettings>
{
    /// <summary>
    /// Turns on showing of the queued popups.
    /// </summary>
    Task EnablePopups();
    
    /// <summary>
    /// Removes a popup type from the list of pending popups. Should be used when any condition excludes showing such a popup.
    /// </summary>
    /// <param name="id">The id specified when calling PreparePopup.</param>
    /// <returns>Returns true if and only if a popup with the given ID was removed.</returns>
    bool RemovePopup(string id);

    bool HasPendingPopups { get; }
    string ActivePopupId { get; }
}
