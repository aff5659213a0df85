/*
 * Maps a ProfileAlias onto a new AliasInfo by copying its alias text and status unchanged.
 */
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia.Data.Extensions {
  public static class ProfileAliasExtensions {
    public static AliasInfo ToAliasInfo(this ProfileAlias profileAlias) {
      return new AliasInfo {
        Alias = profileAlias.Alias,
        Status = profileAlias.Status
      };
    }
  }
}
