/*
 * Contract that supplies a comparer for items of type T, chosen from a query over mail message
 * summaries.
 */
using OfficeSuite.Storage.Data;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.DataVirtualization
{
    public interface IMailMessageSummaryViewModelComparerFactory
    {
        IComparer<T> GetComparer<T>(IQuery<IMailMessageSummaryLight> query);
    }
}
