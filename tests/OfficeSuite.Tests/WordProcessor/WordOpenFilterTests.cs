using System.Linq;
using CommonServiceLocator;
using OfficeSuite.Localization;
using QuareFen.Core.Contracts.Interfaces;
using WordApp.Utils;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's open filter, localized as the document programs' start (104's OfficeDocumentApplication.OnStartup)
    /// sets the localizer over the program's string tables: the open dialog takes only pairs of description and pattern.
    /// The filter's view model (WordWindowViewModel.FileOpenExtensions) derives from OfficeWindowViewModel, whose fields
    /// Mono can't load (its avatar view model is WPF), so the filter is joined here from the pieces that it joins.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class WordOpenFilterTests
    {
        [Fact]
        public void TheOpenFilterHasAnEvenNumberOfParts()
        {
            using (new TempDataHome("open-filter-"))
            {
                var resources = DocumentFramework.DocumentProgramsStartTests.Setup("Documents").GetInstance<IAppResourcesProvider>();
                LocalizersRegistry.ActiveLocalizer = id => resources.GetString(id) ?? id;
                try
                {
                    string filter = "Documents|" + string.Join(";", DocumentsSupportedExtensions.AllSupportedExtensions.Select(e => "*" + e))
                        + "|" + LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
                    string[] parts = filter.Split('|');

                    Assert.Equal(0, parts.Length % 2);
                    Assert.Equal("*.*", parts.Last());
                }
                finally
                {
                    LocalizersRegistry.ActiveLocalizer = null;
                }
            }
        }
    }
}
