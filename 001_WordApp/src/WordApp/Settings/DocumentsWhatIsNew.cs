using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;

namespace WordApp.Settings;

/// <summary>
/// What's new list for the word processor, which the file menu's About page shows, in the form of the spreadsheet's
/// (SheetsWhatIsNew): the base class does all the work apart from the module name.
/// </summary>
public class DocumentsWhatIsNew : OfficeWhatIsNewFeatures
{
    private const string Documents = "documents";

    public DocumentsWhatIsNew(IApplicationThemesManager themesManager, IAppLinksConfigProvider appLinksProvider,
        QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls webUrls)
    : base(themesManager, appLinksProvider, webUrls)
    {}

    protected override string ModuleName => Documents;
}
