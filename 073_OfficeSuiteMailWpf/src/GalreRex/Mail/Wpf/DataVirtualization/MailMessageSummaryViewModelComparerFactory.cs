/*
 * Turns a query's sort into a comparer through ComparerTranslator and returns it cast with as to
 * IComparer<T>, which yields null when it does not implement that interface.
 */
using GalreRex.Storage.Data;
using System.Collections.Generic;
using GalreRex.Mail.Wpf.Core.Translators;
using GalreRex.Mail.Storage.Entities;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public class MailMessageSummaryViewModelComparerFactory : IMailMessageSummaryViewModelComparerFactory
    {
        public IComparer<T> GetComparer<T>(IQuery<IMailMessageSummaryLight> query)
        {
            var comparer = new ComparerTranslator().Translate<IMailMessageSummaryLight>(query);
            return comparer as IComparer<T>;
        }
    }
}
