/*
 * Describes a tree data source with a SharpTreeNode root, operations to add and remove mail
 * accounts, a LoadData entry point and an event tied to account data loading.
 */
using GalreRex.Controls.Wpf.SharpTreeView;
using GalreRex.Mail.Core;
using OfficeSuite.Organizer.Wpf.Events;
using System;


namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public interface ITreeViewDataSource
    {
        SharpTreeNode Root { get; }

        event EventHandler<AccountItemsDataSourceEventArgs> AccountDataSourceLoaded;

        void AddAccount(IMailAccount mailAccount);

        void RemoveAccount(IMailAccount mailAccount);

        void LoadData();
    }
}
