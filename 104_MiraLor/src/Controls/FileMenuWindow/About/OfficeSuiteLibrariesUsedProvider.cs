/*
 * Loads three bundled XML resources into LibsUsed objects on every Provide call and returns them
 * in a fixed list order. GenerateHtml concatenates sections in sequence order, so when this list
 * is fed to it, the order here sets the order on the page.
 */
namespace MiraLor.Controls.FileMenuWindow.About;

public class OfficeSuiteLibrariesUsedProvider : ILibrariesUsedProvider
{
    public IEnumerable<LibsUsed> Provide()
    {
        var commonLibsUri =
            new Uri("pack://application:,,,/OfficeSuite;component/commonlibs.xml");

        var officeSuiteLibsUri =
            new Uri("pack://application:,,,/OfficeSuite;component/officesuitelibs.xml");

        var pdfLibsUsedUri =
            new Uri("pack://application:,,,/OfficeSuite;component/pdflibs.xml");

        return new List<LibsUsed>
        {
            LibrariesUsedGenerator.LoadLibrariesXmlResource(commonLibsUri),
            LibrariesUsedGenerator.LoadLibrariesXmlResource(officeSuiteLibsUri),
            LibrariesUsedGenerator.LoadLibrariesXmlResource(pdfLibsUsedUri)
        };
    }
}
