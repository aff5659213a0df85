/*
 * Acquires optional modules by opening their Store product page instead of installing them inside
 * the app, so InstallsInApp is false. GetAsync picks the listing for the module and launches it
 * through the Windows launcher. It reports HandedOff once the page has opened. A false launch
 * result or a thrown exception is logged and returned as Failed, so callers never see an exception
 * from the launch.
 */
using System;
using System.Threading.Tasks;
using Windows.System;
using QuareFen.Logging;
using QuareFen.Modules;

namespace QuareFen.Windows.Installations
{
    public class MicrosoftStoreAppModuleInstaller : AppModuleInstallerBase
    {
        public MicrosoftStoreAppModuleInstaller(IAppInstallStateChecker installStateChecker)
            : base(installStateChecker)
        {
        }

        public override bool InstallsInApp => false;

        public override async Task<AppAcquireResult> GetAsync(Modules.Modules module, IProgress<uint> progress)
        {
            string link = GetStoreListingLink(module);

            try
            {
                bool opened = await Launcher.LaunchUriAsync(new Uri(link));

                if (!opened)
                {
                    Log.WriteError(
                        nameof(MicrosoftStoreAppModuleInstaller),
                        $"The Store listing for module '{module}' could not be opened ({link}).");
                    return AppAcquireResult.Failed;
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(
                    nameof(MicrosoftStoreAppModuleInstaller),
                    $"Failed to open the Store listing for module '{module}'.",
                    ex);
                return AppAcquireResult.Failed;
            }

            // Returns HandedOff only when the listing was opened; failures are logged and reported
            // to the caller as a failed result.
            return AppAcquireResult.HandedOff;
        }

        /// <summary>
        /// Ocr and Formulog each map to their own listing; every other module value, including any
        /// added to the enum later, falls through to the default listing.
        /// </summary>
        private static string GetStoreListingLink(Modules.Modules module)
        {
            switch (module)
            {
                case Modules.Modules.Ocr:
                    return "ms-windows-store://pdp/?productid=9NTK8G7DL13P";

                case Modules.Modules.Formulog:
                    return "ms-windows-store://pdp/?productid=9P9K069CTCX0";

                default:
                    return "ms-windows-store://pdp/?productid=9NNLTLCHWRMV";
            }
        }
    }
}
