/*
 * Flags or unflags the selected mail messages as one tracked background operation. Execute chooses
 * the direction from one mail item, stores it in the operation field and starts tracking.
 * MailMessageListActionAsync later reads that field for each account's items, so Execute must run
 * first. Only messages whose flag differs from the target state are passed to
 * ModifyMailMessageFlags.
 */
using System.Collections.Generic;
using System.Linq;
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

public class SetUnsetMailMessagesFlagCommand : MailMessagesFlagCommandBase
{
    private readonly ShowProgressInteractionRequest showProgressInteractionRequest;
    /// <summary>
    /// Shared between Execute and the asynchronous per-account action; it holds the direction
    /// chosen by the most recent Execute.
    /// </summary>
    private FlagOperation operation;

    public SetUnsetMailMessagesFlagCommand(
        IMailMessageSource mailItemsSource,
        VirtualItemSelection selection,
        IApplication application,
        ILogger logger,
        ShowProgressInteractionRequest showProgressInteractionRequest)
        : base(mailItemsSource, selection, application, logger) =>
        this.showProgressInteractionRequest = showProgressInteractionRequest;

    protected override bool CanExecute(object parameter) => Selection.HasSelectedItems;

    protected override void Execute(object parameter)
    {
        // Groups are expanded and their items selected first, so the snapshot read below holds the
        // messages inside selected groups.
        Selection.ExpandSelectedGroups();
        Selection.SelectGroupItems();

        // A clicked item that is a mail message decides the direction; otherwise a mail item from
        // the selection snapshot is used.
        VirtualItem backup = parameter as VirtualItem;
        backup = (backup?.Data is MailListItemViewModel) ? backup : null;

        if (backup == null)
        {
            foreach (VirtualItem[] items in Selection.SelectedItemsSnapshot.Select(pair => pair.Value))
            {
                foreach (VirtualItem item in items)
                {
                    // break ends only the inner loop; the outer loop goes on to the next account's
                    // items.
                    if (item.Data is MailListItemViewModel)
                    {
                        backup = item;
                        break;
                    }
                }
            }
        }

        // With no mail item anywhere, nothing is started.
        if (backup != null)
        {
            MailListItemViewModel viewModel = (MailListItemViewModel)backup.Data;
            // A flagged representative clears the flag on the whole selection; an unflagged one
            // sets it.
            operation = viewModel.Flagged ? FlagOperation.Clear : FlagOperation.Set;
            TaskProgress.Track(
                    (progressReportObserver, progressReportCancellationToken)
                        => this.ExecuteWithProgressReportingAsync(parameter, progressReportObserver, progressReportCancellationToken, false),
                    AsyncOperationType.ChangeFlag,
                    showProgressInteractionRequest)
                .Forget(logger);
        }
    }

    protected override async Task MailMessageListActionAsync(
        Organizer.Common.Data.Account account,
        IEnumerable<VirtualItem> items,
        object parameter,
        IProgressReportObserver progressReportObserver,
        CancellationToken cancellationToken) =>
        await SetUnsetFlagAsync(
            account,
            items,
            operation,
            progressReportObserver,
            cancellationToken);

    private async Task SetUnsetFlagAsync(Organizer.Common.Data.Account account, IEnumerable<VirtualItem> items, FlagOperation operation, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
    {
        // Returns without work when the selection has emptied or this account contributed no
        // items.
        if (!Selection.HasSelectedItems ||
            !items.Any())
        {
            return;
        }

        // Keeps only messages that need changing: for Set the unflagged ones, for Clear the
        // flagged ones. Example: two flagged and one unflagged with operation Set pass one message
        // on. Each item's Data is cast to MailListItemViewModel.
        List<VirtualItem> copy = items
            .Where(x => ((MailListItemViewModel)x.Data).Flagged == (operation != FlagOperation.Set))
            .ToList();

        await ModifyMailMessageFlags(account, operation, copy, OfficeSuite.Mail.Common.Enums.MailMessageFlags.Flagged, progressReportObserver, cancellationToken);
    }
}
