/*
 * Narrows the in-apps checked for a trial. Before delegating to the base trial-availability logic,
 * it removes every id the disabled-trial configuration lists. If one specific hard-coded id is
 * still in the remaining set, it sends a warning telemetry message that includes both lists joined
 * with "|". The trial check itself comes entirely from the base class.
 */
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.TagManager.Providers.InApps;
using PDFEditorApp.TagManager.Configurations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using OfficeSuite.TagManager.PDFExtra;

namespace PDFEditorApp.InApps
{
    class WpfPdfExtraTrialAvailability : WpfTrialAvailability
    {
        private readonly IInAppsWithDisabledTrialConfigProvider inAppsWithDisabledTrialConfigProvider;
        public WpfPdfExtraTrialAvailability(
            ITrialConfigurationProvider trialConfig, 
            IBrivoViaService brivoViaService,
            MiraLor.WebServices.ICheckoutService checkoutService,
            MiraLor.AppMode.IApplicationMode applicationMode, 
            ITrialAvailabilityCache trialAvailabilityCache,
            IDispatcher dispatcher, 
            ILogger logger,
            IInApps inAppsProvider, 
            IPersonalPromoAdmission personalPromoAdmission,
            IPersonalPromoMonitoring personalPromoMonitoring,
            IInAppsWithDisabledTrialConfigProvider inAppsWithDisabledTrialConfigProvider,
            IDeviceIdService deviceIdService)
            : base(trialConfig, brivoViaService, checkoutService, applicationMode, trialAvailabilityCache, dispatcher, 
                logger, inAppsProvider, personalPromoAdmission, personalPromoMonitoring, deviceIdService)
        {
            this.inAppsWithDisabledTrialConfigProvider = inAppsWithDisabledTrialConfigProvider;
        }

        protected override Task<List<string>> GetInAppsWithTrial(IEnumerable<string> inApps)
        {
            var inAppsWithDisabledTrial = inAppsWithDisabledTrialConfigProvider.GetInAppsWithDisabledTrial();
            // Except yields distinct elements and is deferred, so the filter runs again each time
            // the result is enumerated: by Contains, by string.Join, and by the base method. For
            // example, inApps [a, b, a] with disabled [b] gives [a].
            var inAppsWithEnabledTrial = inApps.Except(inAppsWithDisabledTrial);

            if (inAppsWithEnabledTrial.Contains("com.quarefen.pdfextra.windows.personal-noconvert.49.99.14trial.yearly"))
            {
                // Only sends a message. The filtered sequence still goes to the base method
                // unchanged.
                MsTelemetry.SendMessage($"Trial is available for inApp with disabled trial. InAppsWithDisabledTrial: '{string.Join("|", inAppsWithDisabledTrial)}'. InAppsWithTrial: '{string.Join("|", inAppsWithEnabledTrial)}'.", SeverityLevel.Warning, false);
            }

            return base.GetInAppsWithTrial(inAppsWithEnabledTrial);
        }
    }
}
