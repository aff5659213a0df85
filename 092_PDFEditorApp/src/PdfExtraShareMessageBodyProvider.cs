/*
 * Builds share email and shared-link message texts that add a localized invitation and a fixed
 * download link to the standard content.
 */
using System;
using MiraLor.Utils.EmailAttachment;
using OfficeSuite.Localization;

namespace PDFEditorApp
{
    class PdfExtraShareMessageBodyProvider : ShareMessageBodyProvider
    {
        private const string DownloadLink = "https://app.example/download-app-ws";

        public override string GetMailMessageBody(string fileTitle)
        {
            // The result is the base body, a period, four line breaks, the localized text, one
            // line break and then the download link.
            return $"{base.GetMailMessageBody(fileTitle)}.{Environment.NewLine}" +
                   $"{Environment.NewLine}{Environment.NewLine}" +
                   $"{Environment.NewLine}{LocalizersRegistry.Localize("ShareEmailBodyPdfExtra")}{Environment.NewLine}{DownloadLink}";
        }

        public override string GetSharedLinkMessageBody(string publiclySharedLink, string userName, string name, bool isDirectory)
        {
            // Directories and files use separate templates. The format arguments are user name,
            // item name, shared link and download link, in positions 0 to 3.
            var body = !isDirectory 
                ? string.Format(LocalizersRegistry.Localize("SendLinkBodyPdfExtra"), userName, name, publiclySharedLink, DownloadLink) ?? ""
                : string.Format(LocalizersRegistry.Localize("SendLinkForDirectoryBodyPdfExtra"), userName, name, publiclySharedLink, DownloadLink) ?? "";

            return body;
        }
    }
}
