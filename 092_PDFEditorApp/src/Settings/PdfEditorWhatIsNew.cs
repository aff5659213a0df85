/*
 * Adapts the shared what's-new feature to this app. The overrides give the base class a module
 * name and two URL format strings with four placeholders each; the second string differs only by
 * the appended haveNewVersion=1 flag. TryGetUrl adds no selection logic of its own and hands the
 * language and cancellation token straight to the base class's default lookup. The constructor
 * passes both dependencies unchanged to the base.
 */
using PDFEditorApp.Utils;
using System.Threading.Tasks;
using System.Threading;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;
using QuareFen.Core.Contracts.Interfaces;

namespace PDFEditorApp.Settings
{
    public class PdfEditorWhatIsNew : WhatIsNewFeatures
    {
        private const string urlTemplateFormat = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}";
        private const string haveWhatIsNewUrlTemplateFormat = "{0}/windows/{1}/whatsnew/?version={2}&lang={3}&haveNewVersion=1";
        private const string PdfExtra = "pdf-extra";

        public PdfEditorWhatIsNew(IAppLinksConfigProvider appLinksProvider, IQuareFenWebUrls webUrls)
            : base(appLinksProvider, webUrls)
        {
        }

        protected override string ModuleName => PdfExtra;

        protected override string UrlTemplateFormat => urlTemplateFormat;

        protected override string HaveWhatIsNewUrlTemplateFormat => haveWhatIsNewUrlTemplateFormat;

        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetDefaultUrl(language, cancellationToken);
        }
    }
}
