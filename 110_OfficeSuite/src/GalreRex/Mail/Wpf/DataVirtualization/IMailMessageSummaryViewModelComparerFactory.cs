/*
 * Derives a comparer for any item type from a query over light message summaries.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Data;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public interface IMailMessageSummaryViewModelComparerFactory
    {
        IComparer<T> GetComparer<T>(IQuery<IMailMessageSummaryLight> query);
    }
}
