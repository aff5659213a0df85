/*
 * Kinds of ribbon context menu; only a link context menu is defined.
 */
namespace OfficeSuite.Mail.Wpf.Views;

public enum MailRibbonContextMenuType
{
    LinkContextMenu = 0
}
