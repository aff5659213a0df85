/*
 * Gates promotions by application version. UpdateAllowance stores the running version in settings.
 * AreAllowed later returns true only while that stored version is not older than the running one,
 * so after an upgrade it returns false until UpdateAllowance runs again.
 */
using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using MiraLor.Settings;
using MiraLor.Utils;
using OfficeSuite.Settings;
using System.Threading.Tasks;

namespace MiraLor.Promotions
{
    public class PromotionsAdmission
    {
        readonly IApplicationSettingsRepository applicationSettingsRepository;

        /// <summary>
        /// The parameterless constructor resolves the settings repository from the global service
        /// locator.
        /// </summary>
        public PromotionsAdmission()
            : this(ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>())
        {
        }

        public PromotionsAdmission(IApplicationSettingsRepository applicationSettingsRepository)
        {
            this.applicationSettingsRepository = applicationSettingsRepository;
        }

        public bool AreAllowed()
        {
            var currentVersion = ApplicationUtils.GetCurrentApplicationVersion();

            if (!System.Version.TryParse(applicationSettingsRepository.Read<IPromotionsAdmissionSettings>().AllowForVersion, out var allowedVersion))
            {
                allowedVersion = null;
            }

            return allowedVersion != null && allowedVersion >= currentVersion;
        }

        public Task UpdateAllowance()
        {
            var currentVersion = ApplicationUtils.GetCurrentApplicationVersion();

            try
            {
                applicationSettingsRepository.Write(
                    (IPromotionsAdmissionSettings settings) => settings.AllowForVersion = currentVersion.ToString());
            }
            catch (System.Exception ex)
            {
                // Write failures are only logged; the method runs synchronously and returns an
                // already completed task.
                Log.WriteError(nameof(IPromotionsAdmissionSettings), $"Failed to write settings with Exception: {ex}");
            }

            return Task.CompletedTask;
        }
    }
}
