/*
 * Collects event fields into a string dictionary: callers append an account id and a license level
 * in any order, then Build returns a copy, so later appends leave dictionaries already built
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using MiraLor.BrivoVia.CachedData;

namespace MiraLor.BrivoVia.Data.Events {
  public class PayloadBuilder {
    private readonly Dictionary<string, string> payload;

    public PayloadBuilder() {
      this.payload = new Dictionary<string, string>();
    }

    public void AppendAccountId(string accountId) {
      // Appending again overwrites the previous value rather than adding a second entry.
      payload["account_id"] = accountId;
    }

    /// <summary>
    /// Only Premium maps to "premium"; every other License value is recorded as "free".
    /// </summary>
    public void AppendLicenseLevel(License license) {
      if (license == License.Premium) {
        payload["license_level"] = "premium";
      }
      else {
        payload["license_level"] = "free";
      }
    }

    public Dictionary<string, string> Build() {
      return payload.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }
  }
}
