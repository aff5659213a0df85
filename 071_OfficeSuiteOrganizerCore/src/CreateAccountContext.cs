/*
 * Account configuration context carrying a display name and OAuth result; its own account type is
 * None and it has no child configurations.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.OAuth2;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core
{
  public class CreateAccountContext : IAccountConfigurationContext
  {
    public AccountType AccountType => AccountType.None;

    public string DisplayName { get; set; }

    public OAuthResult OAuthResult { get; set; }

    public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
    {
      IList <IAccountConfigurationContext> result = new List<IAccountConfigurationContext>();
      // With includeSelf false the list comes back empty.
      if (includeSelf)
      {
        result.Add(this);
      }
      return result;
    }
  }
}
