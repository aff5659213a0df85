/*
 * Builds a MailMessageSummaryViewModel from a full MailMessageSummary entity, without folder
 * options.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Core;

public interface IMailMessageSummaryViewModelFactory2
{
    MailMessageSummaryViewModel Create(MailMessageSummary mailMessageSummary);
}
