using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;

namespace PowerPoint;

/// <summary>
/// What's new list for presentations, which the file menu's About page shows, in the form of the spreadsheet's
/// (SheetsWhatIsNew): the base class does all the work apart from the module name.
/// </summary>
public class SlidesWhatIsNew : OfficeWhatIsNewFeatures
{
    private const string Slides = "slides";

    public SlidesWhatIsNew(IApplicationThemesManager themesManager, IAppLinksConfigProvider appLinksProvider,
        QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls webUrls)
    : base(themesManager, appLinksProvider, webUrls)
    {}

    protected override string ModuleName => Slides;
}
