/*
 * Supplies the fixed module name "sheets" to the shared what-is-new features base and passes the
 * themes, app-links and web-URL dependencies through unchanged.
 */
using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;

namespace Spreadsheet.Settings;

public class SheetsWhatIsNew : OfficeWhatIsNewFeatures
{
    private const string Sheets = "sheets";

    public SheetsWhatIsNew(IApplicationThemesManager themesManager, IAppLinksConfigProvider appLinksProvider,
        QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls webUrls)
    : base(themesManager, appLinksProvider, webUrls)
    {}

    protected override string ModuleName
    {
        get { return Sheets; }
    }
}
