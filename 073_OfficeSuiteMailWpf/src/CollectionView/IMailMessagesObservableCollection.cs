/*
 * Extends the message collection with disposal, a count-change event, and a factory for collection
 * views built from a sort direction, sort type and selected account message.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage.Enums;
using System;
using System.ComponentModel;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    public interface IMailMessagesObservableCollection : IMailMessagesCollection, IDisposable
    {
        event EventHandler<EventArgs> CountChanged;

        ICollectionViewFactory CreateCollectionViewFactory(SortDirection sortDirection, 
            AccountMessage selectedAccountMessage, MailMessagesSortType sortType);
    }
}
