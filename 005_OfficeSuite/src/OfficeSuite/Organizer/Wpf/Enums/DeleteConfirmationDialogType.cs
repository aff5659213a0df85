/*
 * Delete confirmation dialog variants; StandardConfirm is 0, which makes it the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum DeleteConfirmationDialogType
{
    StandardConfirm,
    MultipleConfirm,
    MeetingCancellationConfirm,
    MultipleSpecialEventsNotSupported,
    ReadonlyEventsNotSupported,
    InviteeDeclineConfirm,
}
