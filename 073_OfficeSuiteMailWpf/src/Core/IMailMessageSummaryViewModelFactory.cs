/*
 * Builds MailMessageSummaryViewModel instances from light message summaries, each shaped by the
 * folder's FolderOptions. One overload maps a whole sequence to an array, and the other maps a
 * single summary.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Core;

public interface IMailMessageSummaryViewModelFactory
{
    MailMessageSummaryViewModel[] Create(FolderOptions folderOptions, IEnumerable<IMailMessageSummaryLight> mailMessageSummary);

    MailMessageSummaryViewModel Create(FolderOptions folderOptions, IMailMessageSummaryLight mailMessageSummary);
}
