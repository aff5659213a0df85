using MiraLor.NewFeatures;
using System.Threading;
using System.Threading.Tasks;

namespace PDFApp.Settings
{
    /// <summary>
    /// Keeps the seen release-notes version under the PDF node of the shared settings, so other
    /// apps' versions are left alone.
    /// </summary>
    public class PdfWhatIsNew : WhatIsNewFeatures
    {
        private const string Pdf = "pdf";

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetUrlCore(Pdf, language, cancellationToken);
        }

        protected override System.Version GetShowedVersion(dynamic settings)
        {
            // Settings is dynamic, so a missing WhatIsNew or PDF member fails only at run time.
            return settings.WhatIsNew.PDF.ShowedVersion;
        }

        protected override void SetShowedVersion(dynamic settings, System.Version version)
        {
            settings.WhatIsNew.PDF.ShowedVersion = version;
        }
    }
}
