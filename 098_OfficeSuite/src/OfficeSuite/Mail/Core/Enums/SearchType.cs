/*
 * Lists the scopes a mail search can cover, from the current folder up to all accounts, each with
 * a Description string.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Core.Enums
{
  public enum SearchType
  {
    [Description("OSM_SearchCurrentFolder")]
    CurrentFolder,
    [Description("OSM_SearchCurrentFolderAndSubFolders")]
    CurrentFolderAndSubFolders,
    [Description("OSM_SearchAccount")]
    Account,
    [Description("OSM_SearchAllAccounts")]
    AllAccounts
  }
}
