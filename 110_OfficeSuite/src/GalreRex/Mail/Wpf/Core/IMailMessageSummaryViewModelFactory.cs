/*
 * Turns light message summaries for one account into an array of summary view models, given search
 * options and a cache folder.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.ViewModels;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IMailMessageSummaryViewModelFactory
    {
        MailMessageSummaryViewModel[] Create(IMailAccount mailAccount, IEnumerable<IMailMessageSummaryLight> mailMessageSummary,
                                                SearchOptions searchOptions, Folder cacheFolder);
    }
}
