using System.Linq;
using CommonServiceLocator;
using MiraLor.FileSavers;
using OfficeSuite.Localization;
using QuareFen.Core.Contracts.Interfaces;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    /// <summary>
    /// The PDF programs' file dialogs, localized as the document programs' start sets the localizer over the program's
    /// string tables. The filters' view model (119's PdfWindowViewModel) derives from OfficeWindowViewModel, which Mono
    /// can't load (its avatar view model is WPF), so its open filter and save key are taken here as it joins them.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class PdfFileDialogFilterTests
    {
        [Fact]
        public void TheOpenFilterHasAnEvenNumberOfPartsAndListsPdfFiles()
        {
            Localized(() =>
            {
                string[] parts = $"{LocalizersRegistry.Localize("OpenFileDialogFilterPDF")}|{LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles")}".Split('|');

                Assert.Equal(0, parts.Length % 2);
                Assert.Equal(new[] { "*.pdf", "*.*" }, new[] { parts[1], parts[3] });
            });
        }

        [Fact]
        public void SaveAsReadsThePdfTypeFromTheSaveKeysValue()
        {
            // What CanSaveFormat and the Save As dialog's filter read of PdfWindowViewModel.SaveExtensions.
            Localized(() => Assert.Equal(".pdf", IndexFileType.GetSupportedFormats(new[] { "SaveFileDialogFilterPDF" }).Single()));
        }

        private static void Localized(System.Action check)
        {
            using (new TempDataHome("pdf-filters-"))
            {
                var resources = DocumentFramework.DocumentProgramsStartTests.Setup("PDF").GetInstance<IAppResourcesProvider>();
                LocalizersRegistry.ActiveLocalizer = id => resources.GetString(id) ?? id;
                try
                {
                    check();
                }
                finally
                {
                    LocalizersRegistry.ActiveLocalizer = null;
                }
            }
        }
    }
}
