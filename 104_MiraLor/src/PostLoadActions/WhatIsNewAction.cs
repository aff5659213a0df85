/*
 * Shows a "what is new" dialog after loading, if the shown-version record says it should. It
 * fetches a language-specific URL and checks the Windows connection state, then opens the dialog
 * and updates the record. ExcecuteAsync returns true only when the dialog was shown.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.DialogServices;
using MiraLor.NewFeatures;

namespace MiraLor.PostLoadActions
{
    public class WhatIsNewAction : IAction
    {
        private WhatIsNewFeatures whatIsNewFeatures;
        private WhatIsNewShownVersion shownVersion;
        private string language;

        public WhatIsNewAction(
            WhatIsNewFeatures whatIsNewFeatures,
            WhatIsNewShownVersion shownVersion,
            string language
            )
        {
            this.language = language;
            this.whatIsNewFeatures = whatIsNewFeatures;
            this.shownVersion = shownVersion;
        }

        public async Task<bool> ExcecuteAsync(CancellationToken token)
        {
            if (shownVersion.ShouldShow())
            {
                var result = await whatIsNewFeatures.TryGetDefaultUrl(language, token);
                // The URL lookup runs before the connection check; if either fails, no dialog
                // appears and the shown record stays unchanged.
                if (result.Succeeded && IsInternetAvailable())
                {
                    var dialogService = new CommonDialogService();
                    dialogService.ShowWhatIsNew(result.Url);
                    // The record is updated only after the dialog call returns.
                    await shownVersion.UpdateShow();
                    return true;
                }
            }

            return false;
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int connDescription, int reservedValue);
        private bool IsInternetAvailable()
        {
            int i;
            // Only the boolean result is used; the connection flags written to i are discarded,
            // and the reserved argument is 0.
            return InternetGetConnectedState(out i, 0);
        }
    }
}
