/*
 * Sort keys for the message list, with DateReceived as the zero default. Each value carries a
 * Description attribute holding a string key that names a grid view column, and the key can be
 * read through System.ComponentModel.
 */
using System.ComponentModel;

namespace GalreRex.Mail.Wpf.Enums
{
    public enum MessageSort
    {
        [Description("OSM_GridViewReceivedColumn")]
        DateReceived = 0,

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
        IsDraft,

        [Description("OSM_GridViewFlaggedColumn")]
        IsFlagged,

        [Description("OSM_GridViewUnreadColumn")]
        IsUnread
    }
}
