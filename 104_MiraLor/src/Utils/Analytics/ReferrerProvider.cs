using QuareFen.Configuration.Installer;

namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The desktop install's referrer: the one its installer wrote into the install data, empty when
    /// it wrote none. (The store edition reads the store's campaign instead: UwpReferrerProvider.)
    /// </summary>
    public class ReferrerProvider : IReferrerProvider
    {
        private readonly IInstallDataRegistries installDataRegistries;

        public ReferrerProvider(IInstallDataRegistries installDataRegistries)
        {
            this.installDataRegistries = installDataRegistries;
        }

        public string Referrer => installDataRegistries.TryReadReferrer(out string referrer) ? referrer : string.Empty;
    }
}
