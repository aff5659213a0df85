/*
 * Marks the selected messages read or unread in one tracked background operation. Execute chooses
 * one FlagOperation for the whole selection. MailMessageListActionAsyncInternal then runs
 * MailMessageListActionAsync for every account in the selection snapshot at once, passing the
 * operation through the object parameter. After each account's ModifySeenFlag finishes, a
 * CanExecute change is raised.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Threading;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2;

public class ToggleReadCommand : MailMessagesFlagCommandBase
{
    private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

    public ToggleReadCommand(
        IMailMessageSource mailItemsSource,
        VirtualItemSelection selection,
        IApplication application,
        ILogger logger,
        ShowProgressInteractionRequest showProgressInteractionRequest)
        : base(mailItemsSource, selection, application, logger) =>
        this.showProgressInteractionRequest = showProgressInteractionRequest;

    /// <summary>
    /// Enabled when either selection test holds.
    /// </summary>
    protected override bool CanExecute(object parameter) => Selection.HasSelectedItems || Selection.IsSingleSelection;

    protected override void Execute(object parameter)
    {
        Selection.ExpandSelectedGroups();
        Selection.SelectGroupItems();

        FlagOperation operation;

        if (Selection.IsSingleSelection)
        {
            VirtualItem virtualItem = Selection.SelectedItem;

            // A single group follows the same any-unread rule as a multiple selection, while a
            // single message simply flips its own state.
            if (virtualItem.IsGroup())
            {
                operation = CalculateFlagOperationForSelectedMessages();
            }
            else
            {
                MailListItemViewModel viewModel = (MailListItemViewModel)virtualItem.Data;
                // An unread message gets Set, so it is marked read; a read one gets Clear.
                operation = viewModel.Unread ? FlagOperation.Set : FlagOperation.Clear;
            }
        }
        else
        {
            operation = CalculateFlagOperationForSelectedMessages();
        }

        TaskProgress.Track(
                (progressReportObserver, progressReportCancellationToken)
                    => this.MailMessageListActionAsyncInternal(operation, progressReportObserver, progressReportCancellationToken),
                AsyncOperationType.MarkAsReadUnread,
                showProgressInteractionRequest)
            .Forget(logger);
    }

    private async Task MailMessageListActionAsyncInternal(
        FlagOperation operation,
        IProgressReportObserver progressReportObserver,
        CancellationToken cancellationToken)
    {
        // One task per account runs concurrently; awaiting WhenAll waits for all of them and
        // rethrows if any fails.
        List<Task> tasks = new();

        foreach (KeyValuePair<Organizer.Common.Data.Account, VirtualItem[]> pair in Selection.SelectedItemsSnapshot)
        {
            // The operation travels as the object parameter, and MailMessageListActionAsync casts
            // it back. Any caller must therefore pass a FlagOperation there.
            tasks.Add(this.MailMessageListActionAsync(pair.Key, pair.Value, operation, progressReportObserver, cancellationToken));
        }

        await Task.WhenAll(tasks);
    }

    /// <summary>
    /// If any selected message is unread, everything is marked read (Set); only a selection that is
    /// all read becomes unread (Clear).
    /// </summary>
    private FlagOperation CalculateFlagOperationForSelectedMessages()
    {
        // Starts at Clear, and any unread message switches it to Set. Example: read, unread, read
        // gives Set; three read messages give Clear. The break ends only the current account's
        // loop.
        FlagOperation operation = FlagOperation.Clear;

        foreach (KeyValuePair<Organizer.Common.Data.Account, VirtualItem[]> pair in Selection.SelectedItemsSnapshot)
        {
            foreach (VirtualItem item in pair.Value)
            {
                MailListItemViewModel viewModel = (MailListItemViewModel)item.Data;
                if (viewModel.Unread)
                {
                    operation = FlagOperation.Set;
                    break;
                }
            }
        }

        return operation;
    }

    protected override async Task MailMessageListActionAsync(
        Organizer.Common.Data.Account account,
        IEnumerable<VirtualItem> items,
        object parameter,
        IProgressReportObserver progressReportObserver,
        CancellationToken cancellationToken)
    {
        await ModifySeenFlag(account, (FlagOperation)parameter, items, progressReportObserver, cancellationToken);
        // Raised after each account's update so the command's enabled state is re-evaluated.
        base.RaiseCanExecuteChanged();
    }
}
