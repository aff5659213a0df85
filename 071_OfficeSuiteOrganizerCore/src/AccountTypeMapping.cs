/*
 * Links one account type enum value to the CLR type it maps to.
 */
using OfficeSuite.Organizer.Common.Enums;
using System;

namespace OfficeSuite.Organizer.Core
{
  public class AccountTypeMapping
  {
    public AccountType AccountType { get; set; }

    public Type MappedAccountType { get; set; }
  }
}
