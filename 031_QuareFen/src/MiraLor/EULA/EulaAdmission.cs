/*
 * Tracks EULA acceptance against a fixed current version of 4, read from and written to the
 * install-data registries. ShouldDisplay returns true when no version is recorded or when the
 * recorded version is older, and accepting the EULA writes the current version.
 */
using QuareFen.Configuration.Installer;

namespace MiraLor.EULA
{
    public class EulaAdmission : IEulaAdmission
    {
        private const int CurrentEulaVersion = 4;
        private readonly IInstallDataRegistries installDataRegistries;

        public EulaAdmission(IInstallDataRegistries installDataRegistries)
        {
            this.installDataRegistries = installDataRegistries;
        }

        public int? AcceptedEulaVersion
        {
            get
            {
                if (installDataRegistries.TryReadEulaVersion(out int value))
                {
                    return value;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool ShouldDisplay()
        {
            // A null accepted version makes the lifted >= false, so the EULA is shown. A recorded
            // 3 also shows it, while a recorded 4 or 5 does not.
            return !(AcceptedEulaVersion >= CurrentEulaVersion);
        }

        public bool UpdateAcceptedEulaVersion()
        {
            return installDataRegistries.TryWriteEulaVersion(CurrentEulaVersion);
        }
    }
}
