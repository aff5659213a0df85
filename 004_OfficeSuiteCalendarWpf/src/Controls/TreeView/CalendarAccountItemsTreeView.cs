using System;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

/// <summary>
/// The calendar's account tree: it hears the calendar tree's events (a new calendar named in place, the
/// confirmations, a calendar's delete asked as the contacts tree asks an address book's), selects the first checked calendar at first, and takes the window's new and rename calendar
/// commands (BindCommands, which the calendar picker's tree leaves empty).
/// </summary>
public class CalendarAccountItemsTreeView : AccountItemsTreeView
{
    public CalendarAccountItemsTreeView() : base(
        ServiceLocator.Current.GetInstance<IObservable<TreeEventArgs>>(AccountType.Calendar.ToString()),
        ServiceLocator.Current.GetInstance<ILayoutSettings>(),
        MainLayoutType.Calendar)
    {
    }

    protected override void SelectDefaultItem(AccountItemsDataSource dataSource)
    {
        var defaultItem = dataSource.GetCheckedNodes().FirstOrDefault(x => x.ViewModel is CalendarFolderViewModel) ?? dataSource.Root as AccountItemNode;
        if (defaultItem != null)
        {
            defaultItem.IsSelected = true;
            FocusNode(defaultItem);
        }
    }

    protected override void OnTreeEvent(TreeEventArgs args)
    {
        if (args.EventType == TreeEventType.DeleteCalendarPermanently)
        {
            // The answer replaces args.Data (the calendar's name), which the node reads back.
            args.Data = AskForConfirmation(OfficeStrings.OSM_Calendar_ConfirmDeleteMessage);
        }
        else
        {
            base.OnTreeEvent(args);
        }
    }

    protected virtual void BindCommands()
    {
        var commands = WindowCommandsProvider.GetCommands(this);
        if (commands != null)
        {
            CompositeCommandBindings.Clear(this);
            CompositeCommandBindings.Bind(this, commands.NewCalendarFolder, () => NewFolderCommand, NewFolderCommand);
            CompositeCommandBindings.Bind(this, commands.RenameCalendarFolder, () => RenameCommand, RenameCommand);
        }
    }

    protected override void OnLoaded()
    {
        BindCommands();
        base.OnLoaded();
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new CalendarAccountTreeViewItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is CalendarAccountTreeViewItem;
    }
}
