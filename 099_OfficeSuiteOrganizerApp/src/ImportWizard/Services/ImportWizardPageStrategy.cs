/*
 * Defines how the import wizard moves between pages. From ChooseImportSource, a VCF import goes to
 * SelectAddressBook, an ICS import to SelectCalendar, and a PST/OST import to ChoosePstFolders and
 * then SelectTargetFolderForPstImport. Back navigation retraces these steps to ChooseImportSource.
 * None marks that there is no next or previous page. Finishing is allowed only on the last page of
 * each path.
 */
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.App.ImportWizard.Services;

public class ImportWizardPageStrategy : IWizardPageStrategy<ImportWizardPage, ImportWizardContext>
{
    public ImportWizardPage GetNextPage(ImportWizardPage current, ImportWizardContext context)
    {
        ImportWizardPage result = ImportWizardPage.None;

        switch (current)
        {
            case ImportWizardPage.ChooseImportSource:
                // Any other import type gives None, so there is no page after the source choice
                // for it.
                if (context.ImportType == ImportType.VcfFile)
                    result = ImportWizardPage.SelectAddressBook;
                else if (context.ImportType == ImportType.IcsFile)
                    result = ImportWizardPage.SelectCalendar;
                else if (context.ImportType == ImportType.PstOstFile)
                    result = ImportWizardPage.ChoosePstFolders;
                break;
            // Pages not listed, including the three last pages, have no next page and return None.
            case ImportWizardPage.ChoosePstFolders:
                result = ImportWizardPage.SelectTargetFolderForPstImport;
                break;
        }

        return result;
    }

    public ImportWizardPage GetPreviousPage(ImportWizardPage current, ImportWizardContext context)
    {
        ImportWizardPage result = ImportWizardPage.None;
        switch (current)
        {
            case ImportWizardPage.SelectAddressBook:
                result = ImportWizardPage.ChooseImportSource;
                break;
            case ImportWizardPage.SelectCalendar:
                result = ImportWizardPage.ChooseImportSource;
                break;
            case ImportWizardPage.SelectTargetFolderForPstImport:
                result = ImportWizardPage.ChoosePstFolders;
                break;
            case ImportWizardPage.ChoosePstFolders:
                result = ImportWizardPage.ChooseImportSource;
                break;
            // ChooseImportSource is the first page, so it has no previous page and returns None,
            // as does any unlisted page.
            case ImportWizardPage.ChooseImportSource:
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// The context is not consulted. Reaching a last page is enough to allow finishing.
    /// </summary>
    public bool CanFinish(ImportWizardPage current, ImportWizardContext context)
    {
        return this.IsLastPage(current);
    }

    public bool IsLastPage(ImportWizardPage current)
    {
        // These three pages end the VCF, ICS and PST/OST paths. Any page added at the end of a
        // path must be added here too, or the wizard cannot finish on it.
        return current is ImportWizardPage.SelectAddressBook or ImportWizardPage.SelectCalendar or ImportWizardPage.SelectTargetFolderForPstImport;
    }
}
