/*
 * Supplies the save-image command with the account and message id of the message shown in one mail
 * viewer. The command base does the saving, and this subclass only reports which message that is.
 * It reads the viewer's current Context each time it is called.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.MailViewer.Commands;

internal class MailViewerSaveImageCommand : SaveMailImageCommand
{
    private readonly MailViewer mailViewer;

    public MailViewerSaveImageCommand(ILogger logger, MailViewer mailViewer, IMailApplication application, IMemoryStreamFactory recyclableMemoryStreamFactory)
        : base(logger, mailViewer, application, recyclableMemoryStreamFactory)
    {
        this.mailViewer = mailViewer;
    }

    /// <summary>
    /// Always returns a list with exactly one entry. If Context is not a MailViewerContext, or it
    /// has no Message, the entry has a null account and message id 0.
    /// </summary>
    protected override IEnumerable<(Account account, int messageId)> GetMessageInfos()
    {
        var mailViewerContext = mailViewer.Context as MailViewerContext;

        List<(Account Account, int MessageId)> result = new()
        {
            ( mailViewerContext?.Message?.Account, mailViewerContext?.Message?.Id ?? default ),
        };

        return result;
    }
}
