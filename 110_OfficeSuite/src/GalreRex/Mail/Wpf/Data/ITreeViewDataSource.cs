/*
 * Disposable source of a tree under Root, filled by Load, that raises events as mail folder items
 * are materialized or destroyed.
 */
using System;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Data
{
    public interface ITreeViewDataSource : IDisposable
    {
        void Load();

        AccoutRootTreeItemViewModel Root { get; }

        event EventHandler<MailFolderItemEventArgs> MailFolderItemMaterialized;

        event EventHandler<MailFolderItemEventArgs> MailFolderItemDestroying;
    }
}
