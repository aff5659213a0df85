/*
 * Stores a signed-in user for binary serialization: identity, token and its expiry, login details
 * and an alias list. Equals compares the serialized fields by value and compares the aliases
 * through one shared comparer. IsLogged derives login state from the token, and
 * IsCurrentAliasVerified derives verification from the alias list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.BrivoVia.Data {
  [Serializable]
  [Obsolete("Old settings used for binary serialization/deserialization. Use UserInfoData2")]
  internal class UserInfoData {
    public string UserName;
    public string Email;
    public string Token;
    public DateTime TokenExpires = DateTime.MinValue;
    public LoginType LoginType;
    public bool IsSingleSign;
    public bool AssociationHappendOnCurrentLogin;
    public string ProfilePictureUrl;
    public string AccountId;
    public bool CustomProfile;
    public string CurrentAlias;
    public string PhoneNumber;
    public bool IsGDPRCompliant;
    public bool Verified;
    public string AppIdUsedForLogin;
    /// <summary>
    /// One comparer instance is shared by all equality checks.
    /// </summary>
    [NonSerialized]
    private static AliasInfoEqualityComparer aliasInfoEqualityComparer = new AliasInfoEqualityComparer();
    public List<AliasInfo> Aliases;
    
    public override bool Equals(object obj) {
      return Equals(obj as UserInfoData);
    }
    
    public bool Equals(UserInfoData other) {
      return other != null &&
             Equals(UserName, other.UserName) &&
             Equals(Email, other.Email) &&
             Equals(PhoneNumber, other.PhoneNumber) &&
             Equals(Token, other.Token) &&
             Equals(TokenExpires, other.TokenExpires) &&
             Equals(LoginType, other.LoginType) &&
             Equals(AccountId, other.AccountId) &&
             Equals(ProfilePictureUrl, other.ProfilePictureUrl) &&
             Equals(CurrentAlias, other.CurrentAlias) &&
             Equals(CustomProfile, other.CustomProfile) &&
             Equals(IsGDPRCompliant, other.IsGDPRCompliant) &&
             Equals(Verified, other.Verified) &&
             Equals(AppIdUsedForLogin, other.AppIdUsedForLogin) &&
             Equals(IsSingleSign, other.IsSingleSign) &&
             Equals(AssociationHappendOnCurrentLogin, other.AssociationHappendOnCurrentLogin) &&
             CompareAliases(Aliases, other.Aliases, aliasInfoEqualityComparer);
    }

    /// <summary>
    /// Login is judged only by a non-empty token; TokenExpires is not consulted.
    /// </summary>
    public bool IsLogged() {
      return !string.IsNullOrEmpty(Token);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Looks up the first alias whose text equals CurrentAlias. A null list, no match, or any
    /// status other than yes gives false.
    /// </summary>
    public bool IsCurrentAliasVerified() {
      return Aliases?.FirstOrDefault(a => a.Alias == CurrentAlias)?.Status == AliasStatusType.yes;
    }

    /// <summary>
    /// Two null lists are equal and a single null list is not. Otherwise the counts must match and
    /// every alias must be found in the other list by the comparer, so order is ignored: [a, b]
    /// equals [b, a].
    /// </summary>
    private bool CompareAliases(List<AliasInfo> aliases, List<AliasInfo> otherAliases, AliasInfoEqualityComparer aliasInfoEqualityComparer) {
      if (aliases != null && otherAliases != null) {
        return aliases.Count() == otherAliases.Count && !aliases.Except(otherAliases, aliasInfoEqualityComparer).Any();
      }

      if (aliases == null && otherAliases == null) {
        return true;
      }

      return false;
    }
  }
}
