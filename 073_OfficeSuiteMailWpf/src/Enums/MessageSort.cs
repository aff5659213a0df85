/*
 * Fields a message list can be sorted by. Each Description holds a key in the same OSM_ form that
 * ListBoxItemToolTipBehavior passes to Localize, naming the matching grid column. Reordering
 * members changes their underlying numeric values.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Wpf.Enums
{
    public enum MessageSort
    {
        [Description("OSM_GridViewReceivedColumn")]
        DateReceived,
        [Description("OSM_GridViewSentColumn")]
        DateSent,
        [Description("OSM_GridViewSubjectColumn")]
        Subject,
        [Description("OSM_GridViewFromColumn")]
        From,
        [Description("OSM_GridViewToColumn")]
        To,
        [Description("OSM_GridViewAttachmentsColumn")]
        HasAttachments,
        [Description("OSM_GridViewDraftsColumn")]
        IsDraft ,
        [Description("OSM_GridViewFlaggedColumn")]
        IsFlagged,
        [Description("OSM_GridViewUnreadColumn")]
        IsUnread ,
        [Description("OSM_GridViewSizeColumn")]
        Size,
        [Description("OSM_GridViewImportanceColumn")]
        Importance
    }
}
