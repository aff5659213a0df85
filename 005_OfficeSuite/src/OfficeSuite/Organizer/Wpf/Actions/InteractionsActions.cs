/*
 * Pairs each dialog window with an enum of the answers it can give, by closing the generic
 * message-box action over that window type and enum; the action classes add no members of their
 * own.
 */
using OfficeSuite.Organizer.Wpf.Controls.Dialogs;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Actions;

/// <summary>
/// Every enum here starts with Cancel, so Cancel has value zero. It is what the base action's
/// GetResult returns when the dialog gives None or a value of another type.
/// </summary>
public enum MeetingInThePastDialogResult
{
    Cancel,
    Edit,
    SendAnyway,
}

public class ShowMeetingInThePastDialogAction : ShowMessageBoxDialogAction<MessageBoxDialog2, MeetingInThePastDialogResult>
{
}

public enum RescheduleMeetingDialogResult
{
    Cancel,
    Reschedule,
}

public class ShowRescheduleMeetingDialogAction : ShowMessageBoxDialogAction<MessageBoxDialog2, RescheduleMeetingDialogResult>
{
}

public enum HelpDialogResult
{
    Cancel,
    Help,
}

public class ShowHelpDialogAction : ShowMessageBoxDialogAction<HelpDialogWindow, HelpDialogResult>
{
}

public enum CancelMeetingDialogResult
{
    Cancel,
    SendCancellation,
}

public class CancelMeetingDialogAction : ShowMessageBoxDialogAction<CancelMeetingDialogWindow, CancelMeetingDialogResult>
{
}

public enum RetryDialogResult
{
    Cancel,
    Retry,
}

public class ShowRetryDialogAction : ShowMessageBoxDialogAction<RetryDialogWindow, RetryDialogResult>
{
}

public enum DeleteMissingContactDialogResult
{
    Cancel,
    Delete,
    Keep
}

public class DeleteMissingContactDialogAction : ShowMessageBoxDialogAction<DeleteMissingContactDialogWindow, DeleteMissingContactDialogResult>
{
}

public enum MissingContactDialogResult
{
    Cancel,
    RemoveContact,
    AddToAddressbook,
}

public class MissingContactDialogAction : ShowMessageBoxDialogAction<MissingContactDialogWindow, MissingContactDialogResult>
{
}
