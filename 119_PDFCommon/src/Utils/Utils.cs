/*
 * Helpers that build the owner-password prompt text and give URLs a default scheme.
 */
using OfficeSuite.Localization;
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PDFCommon.Utils
{
    public static class Utils
    {
        public static TextBlock CreateOwnerPasswordDescription(string filePath)
        {
            // create owner description
            TextBlock ownerDescription = new TextBlock();
            String ownerDescTemplate =
                LocalizersRegistry.Localize("EnterOwnerPassword");

            // Only the first "{0}" is replaced, and the three placeholder characters are skipped
            // after it; for example, "Enter the password for {0}." becomes a plain run, the file
            // path in bold, and ".".
            int index = ownerDescTemplate.IndexOf("{0}");
            if (index >= 0)
            {
                ownerDescription.Inlines.Add(new Run(ownerDescTemplate.Substring(0, index)));
                ownerDescription.Inlines.Add(new Bold(new Run(filePath)));
                ownerDescription.Inlines.Add(new Run(ownerDescTemplate.Substring(index + 3)));
            }
            else
            {
                ownerDescription.Inlines.Add(new Run(ownerDescTemplate));
            }

            return ownerDescription;
        }

        public static string AdjustUrlDefaultScheme(string url)
        {
            try
            {
                UriBuilder uriBuilder = new UriBuilder(url);
                return uriBuilder.Uri.ToString();
            }
            catch
            {
                return url;
            }
        }
    }
}
