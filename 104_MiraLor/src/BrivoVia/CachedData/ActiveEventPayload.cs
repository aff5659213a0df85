/*
 * Holds an account id and a License for binary serialization, with value equality over both
 * fields; new code is pointed to ActiveEventPayload2.
 */
using System;

namespace MiraLor.BrivoVia.CachedData {
  [Serializable]
  [Obsolete("Old settings used for binary serialization/deserialization. Use ActiveEventPayload2")]
  public class ActiveEventPayload {
    public License License;
    
    public string AccountId = string.Empty;

    public ActiveEventPayload() { }

    public ActiveEventPayload(string accountId, License license) {
      AccountId = accountId;
      License = license;
    }

    public override bool Equals(object obj) {
      return Equals(obj as ActiveEventPayload);
    }

    /// <summary>
    /// A null argument gives false; otherwise account ids must match as ordinal strings and the
    /// licenses must compare equal with ==.
    /// </summary>
    public bool Equals(ActiveEventPayload other) {
      return other != null &&
             string.Equals(AccountId, other.AccountId) &&
             License == other.License;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }
}
