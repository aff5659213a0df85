/*
 * Implemented by objects that can supply a MailItemsInfo describing mail items.
 */
using OfficeSuite.Mail.Common.DataTransfer;

namespace OfficeSuite.Mail.Wpf.Core;

public interface IMailItemInfoSource
{
    MailItemsInfo MailItemInfo { get; }
}
