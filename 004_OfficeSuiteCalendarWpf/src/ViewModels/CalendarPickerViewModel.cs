/*
 * Drives a calendar picker dialog over a tree data source whose observer is switched off. Changing
 * the selection re-evaluates whether Pick is allowed. Pick and Cancel set DialogResult to true or
 * false before raising CloseInteraction, so the result is in place when the view closes. Both
 * commands start their asynchronous work without awaiting it and pass faults to the logger through
 * Forget.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class CalendarPickerViewModel : BindableBase
{
    private CalendarAccountItemViewModel? selectedCalendarAccountItem;
    private bool? dialogResult;
    private readonly DelegateCommand pickCalendarCommand;
    private readonly DelegateCommand cancelCommand;

    public CalendarPickerViewModel(ITreeViewDataSource treeViewDataSource, OfficeSuite.Framework.ILogger logger)
    {
        DataSource = treeViewDataSource;
        DataSource.IsObserverEnabled = false;
        pickCalendarCommand = new DelegateCommand(() => ExecutePick().Forget(logger), CanExecutePick);
        cancelCommand = new DelegateCommand(() => ExecuteCancel().Forget(logger));
    }

    public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

    public DelegateCommand PickCalendarCommand => pickCalendarCommand;

    public DelegateCommand CancelCommand => cancelCommand;

    public ITreeViewDataSource DataSource {get;}

    public CalendarAccountItemViewModel SelectedCalendarAccountItem
    {
        get
        {
            return selectedCalendarAccountItem;
        }
        set
        {
            if (selectedCalendarAccountItem != value)
            {
                selectedCalendarAccountItem = value;
                RaisePropertyChanged(nameof(SelectedCalendarAccountItem));
                // DelegateCommand does not watch this property, so without this call the Pick
                // button would keep the enabled state of the previous selection.
                pickCalendarCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public bool? DialogResult
    {
        get
        {
            return dialogResult;
        }
        set
        {
            dialogResult = value;
            RaisePropertyChanged(nameof(DialogResult));
        }
    }

    private Task ExecuteCancel()
    {
        DialogResult = false;
        return CloseInteraction.RaiseAsync();
    }

    private bool CanExecutePick()
    {
        var calendar = SelectedCalendarAccountItem as CalendarFolderViewModel;
        // Only calendar folders qualify. A root or other item fails the cast and yields false, as
        // does a folder that cannot create events or is flagged IsNonDefaultGmail.
        return calendar?.CanCreateEvents == true && calendar?.IsNonDefaultGmail != true;
    }

    private Task ExecutePick()
    {
        DialogResult = true;
        return CloseInteraction.RaiseAsync();
    }
}
