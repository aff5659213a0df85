/*
 * Loads typed items asynchronously and loads summary view models by id. It also supplies a
 * comparer plus filter and search predicates over light message summaries.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public interface IDataLoader<T>
    {
        Task<IEnumerable<T>> Load();

        IEnumerable<MailMessageSummaryViewModel> LoadItems(IEnumerable<int> ids);

        IComparer<T> Comparer { get; }
        Func<IMailMessageSummaryLight, bool> FilterFunc { get; }
        Func<IMailMessageSummaryLight, bool> SearchFunc { get; }
    }
}
