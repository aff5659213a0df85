/*
 * Builds the libraries-used list for the about page. Provide loads two XML resources embedded in
 * the OfficeSuite assembly through WPF pack URIs, the common list first and the PDF list second.
 * Each call returns a new two-item list.
 */
using System.Collections.Generic;
using System;
using MiraLor.Controls.FileMenuWindow.About;

namespace PDFEditorApp.Settings
{
    public class PdfExtraLibrariesUsedProvider : ILibrariesUsedProvider
    {
        public IEnumerable<LibsUsed> Provide()
        {
            Uri commonLibsUri = new Uri("pack://application:,,,/OfficeSuite;component/commonlibs.xml");
            Uri pdfLibsUri = new Uri("pack://application:,,,/OfficeSuite;component/pdflibs.xml");

            return new List<LibsUsed>
            {
                LibrariesUsedGenerator.LoadLibrariesXmlResource(commonLibsUri),
                LibrariesUsedGenerator.LoadLibrariesXmlResource(pdfLibsUri)
            };
        }
    }
}
