/*
 * Builds a comparer for mail summaries by translating a query through ComparerTranslator.
 */
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Core.Translators;
using GalreRex.Storage.Data;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public class MailMessageSummaryViewModelComparerFactory : IMailMessageSummaryViewModelComparerFactory
    {
        public IComparer<T> GetComparer<T>(IQuery<IMailMessageSummaryLight> query)
        {
            // The "as" cast returns null when the translated object does not implement
            // IComparer<T> for the requested T.
            return new ComparerTranslator().Translate(query) as IComparer<T>;
        }
    }
}
