/*
 * Contract for the object that feeds a tree view. It exposes a SharpTreeNode root and returns the
 * account items that are currently checked. It reports that loading has finished through an event
 * and through property-change notification.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public interface ITreeViewDataSource : INotifyPropertyChanged
{
    SharpTreeNode Root { get; }

    bool IsObserverEnabled { get; set; }

    void SetHostState(TreeViewHostState hostState);

    bool IsUpdatingRootPosition { get; }

    event EventHandler<AccountItemsDataSourceEventArgs> AccountDataSourceLoaded;

    IEnumerable<AccountItemViewModel> GetCheckedItems();

    void LoadData();
}
