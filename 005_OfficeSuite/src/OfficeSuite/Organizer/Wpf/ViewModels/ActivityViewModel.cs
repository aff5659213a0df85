/*
 * Wraps one ActivityInfo for display. The constructor maps the activity kind to a localized format
 * string and fills it with the activity's parameters. It copies the remaining fields into
 * change-notifying properties and converts the creation time from UTC to local time. When there is
 * a message id, it also builds an AccountItem that pairs the account with that id.
 */
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class ActivityViewModel : BindableBase
{
    private Activity activity;
    private string activityText;
    private Account account;
    private string mailAddress;
    private ActivityType type;
    private DateTime localDateCreated;
    private string details;
    private ulong? messageId;
    private bool isSelected;

    /// <summary>
    /// The original ActivityInfo is kept in Item, so the list owner can find this wrapper again by
    /// equality when the activity is removed.
    /// </summary>
    public ActivityViewModel(ActivityInfo activityInfo)
    {
        Item = activityInfo;

        if (activityInfo.MessageId.HasValue)
        {
            // The ulong message id is cast to int for AccountItem. When MessageId has no value,
            // AccountItem stays null.
            AccountItem = new AccountItem(activityInfo.Account, (int)activityInfo.MessageId.Value);
        }

        // Any activity kind not listed here falls back to an empty format string. Formatting it
        // then gives an empty ActivityText whatever the parameters are.
        var genericMessageIndentifier = activityInfo.Activity switch
        {
            Activity.FlagsAddFailed => OfficeStrings.OSM_Activity_FlagsAddFailed,
            Activity.FlagsRemoveFailed => OfficeStrings.OSM_Activity_FlagsRemoveFailed,
            Activity.FolderCreateOperationFailed => OfficeStrings.OSM_Activity_FolderCreateOperationFailed,
            Activity.FolderDeleteOperationFailed => OfficeStrings.OSM_Activity_FolderDeleteOperationFailed,
            Activity.FolderFetchStatusFailed => OfficeStrings.OSM_Activity_FolderFetchStatusFailed,
            Activity.FolderMoveOperationFailed => OfficeStrings.OSM_Activity_FolderMoveOperationFailed,
            Activity.FolderOpenFailed => OfficeStrings.OSM_Activity_FolderOpenFailed,
            Activity.FolderRenameOperationFailed => OfficeStrings.OSM_Activity_FolderRenameOperationFailed,
            Activity.MessageAppendFailed => OfficeStrings.OSM_Activity_MessageAppendFailed,
            Activity.MessageCopyOperationFailed => OfficeStrings.OSM_Activity_MessageCopyOperationFailed,
            Activity.MessageExpungeFailed => OfficeStrings.OSM_Activity_MessageExpungeFailed,
            Activity.MessageMoveOperationFailed => OfficeStrings.OSM_Activity_MessageMoveOperationFailed,
            Activity.OperationFailedBecauseOfNetworkError => OfficeStrings.OSM_Activity_OperationFailedBecauseOfNetworkError,
            Activity.MessageSendFailed => OfficeStrings.OSM_Activity_MessageSendFailed,
            Activity.RemoteFolderAlreadyExists => OfficeStrings.OSM_Activity_RemoteFolderAlreadyExists,
            Activity.RemoteFolderNotFound => OfficeStrings.OSM_Activity_RemoteFolderNotFound,
            Activity.CommandException => OfficeStrings.OSM_Activity_CommandException,
            _ => string.Empty,
        };

        // The parameters fill the placeholders of the chosen format string by position. For
        // example, a format with {0} and parameters ["Inbox"] puts "Inbox" in place of {0}.
        ActivityText = string.Format(genericMessageIndentifier, [.. activityInfo.Parameters]);

        Activity = activityInfo.Activity;
        Account = activityInfo.Account;
        MailAddress = activityInfo.MailAddress;
        Type = activityInfo.Type;
        // The stored value is UTC. For example, 10:00 UTC shows as 12:00 on a machine at UTC+2.
        LocalDateCreated = activityInfo.UtcDateCreated.ToLocalTime();
        Details = activityInfo.Details;
        MessageId = activityInfo.MessageId;
    }

    public ActivityInfo Item { get; }
    public AccountItem AccountItem { get; set; }

    public Activity Activity
    {
        get => activity;
        set => SetProperty(ref activity, value);
    }

    public string ActivityText
    {
        get => activityText;
        set => SetProperty(ref activityText, value);
    }

    public Account Account
    {
        get => account;
        set => SetProperty(ref account, value);
    }

    public string MailAddress
    {
        get => mailAddress;
        set
        {
            // Unlike Type and LocalDateCreated, this setter raises PropertyChanged only when the
            // value really changes.
            if (mailAddress != value)
            {
                mailAddress = value;
                RaisePropertyChanged(nameof(MailAddress));
            }
        }
    }

    /// <summary>
    /// This setter raises PropertyChanged on every assignment, even when the value does not change.
    /// </summary>
    public ActivityType Type
    {
        get => type;
        set
        {
            type = value;
            RaisePropertyChanged(nameof(Type));
        }
    }

    public DateTime LocalDateCreated
    {
        get => localDateCreated;
        set
        {
            localDateCreated = value;
            RaisePropertyChanged(nameof(LocalDateCreated));
        }
    }

    public string Details
    {
        get => details;
        set
        {
            if (details != value)
            {
                details = value;
                RaisePropertyChanged(nameof(Details));
                // HasDetails is computed from Details, so it has to be notified here. Otherwise
                // bindings to it would go stale.
                RaisePropertyChanged(nameof(HasDetails));
            }
        }
    }

    public ulong? MessageId
    {
        get => messageId;
        set => SetProperty(ref messageId, value);
    }

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            if (isSelected != value)
            {
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }

    /// <summary>
    /// This is false for both null and "". A whitespace-only string still counts as having details.
    /// </summary>
    public bool HasDetails => !string.IsNullOrEmpty(Details);
}
