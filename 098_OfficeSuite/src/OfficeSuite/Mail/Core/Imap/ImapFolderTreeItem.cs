/*
 * A folder tree node holding a name, a full name and child nodes, with Children starting empty,
 * not null.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Imap;

public class ImapFolderTreeItem
{
    public string Name { get; set; }

    public string FullName { get; set; }

    public List<ImapFolderTreeItem> Children { get; set; } = new List<ImapFolderTreeItem>();
}
