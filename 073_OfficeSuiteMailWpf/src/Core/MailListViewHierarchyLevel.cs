namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Specifies the hierarchical level used by the <see cref="System.Windows.Controls.ListView"/>.
/// </summary>
public enum MailListViewHierarchyLevel
{
    /// <summary>
    /// The <see cref="System.Windows.Controls.ListView"/> is grouping items or collection of groups.
    /// </summary>
    GroupItem,

    /// <summary>
    /// The <see cref="System.Windows.Controls.ListView"/> displays only the thread root <see cref="OfficeSuite.Mail.Wpf.ViewModels.MailMessageSummaryViewModel"/>.
    /// </summary>
    ThreadRoot,

    /// <summary>
    /// The <see cref="System.Windows.Controls.ListView"/> displays all <see cref="OfficeSuite.Mail.Wpf.ViewModels.MailMessageSummaryViewModel"/>.
    /// </summary>
    MailMessage
}
