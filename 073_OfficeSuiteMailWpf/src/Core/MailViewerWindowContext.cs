/*
 * Holds a mail application and the source file for a viewer window.
 */
using System.IO;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Mail.Wpf.Core;

public class MailViewerWindowContext
{
    public IMailApplication Application { get; set; }

    public FileInfo SourceFileInfo { get; set; }
}
