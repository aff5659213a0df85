using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.MailEditor.Commands;

/// <summary>
/// Saves an image of the editor; a cid image is looked up in the message being written, then in
/// the one it replies to.
/// </summary>
internal class MailEditorSaveImageCommand : SaveMailImageCommand
{
    private readonly MailEditor mailEditor;

    public MailEditorSaveImageCommand(ILogger logger, MailEditor mailEditor, IMailApplication application, IMemoryStreamFactory recyclableMemoryStreamFactory)
        : base(logger, mailEditor, application, recyclableMemoryStreamFactory)
    {
        this.mailEditor = mailEditor;
    }

    protected override IEnumerable<(Account account, int messageId)> GetMessageInfos()
    {
        var context = mailEditor.Context as MailEditorContext;

        foreach (var message in new[] { context?.NewMessage, context?.InReplyOfMessage })
        {
            if (message != null)
            {
                yield return (message.Account, message.Id);
            }
        }
    }
}
