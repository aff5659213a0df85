/*
 * PDF variant of the what's-new feature: it names its module "pdf", answers TryGetUrl with the
 * base default URL for the language, and reads or writes the shown version in the PDF section of a
 * settings object.
 */
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;
using QuareFen.Core.Contracts.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace PDFCommon.Settings
{
    public class PdfWhatIsNew : WhatIsNewFeatures
    {
        private const string Pdf = "pdf";

        public PdfWhatIsNew(IAppLinksConfigProvider appLinksProvider, IQuareFenWebUrls webUrls)
            : base(appLinksProvider, webUrls)
        {
        }

        protected override string ModuleName => Pdf;

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetDefaultUrl(language, cancellationToken);
        }

        /// <summary>
        /// The settings object is dynamic, so its members are bound at run time, and a missing
        /// member throws a RuntimeBinderException.
        /// </summary>
        protected System.Version GetShowedVersion(dynamic settings)
        {
            return settings.WhatIsNew.PDF.ShowedVersion;
        }

        protected void SetShowedVersion(dynamic settings, System.Version version)
        {
            settings.WhatIsNew.PDF.ShowedVersion = version;
        }
    }
}
