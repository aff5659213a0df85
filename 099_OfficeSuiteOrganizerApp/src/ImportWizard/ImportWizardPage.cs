/*
 * Identifies the import wizard's pages, from choosing a source through PST folder and target
 * selection; None is zero.
 */
namespace OfficeSuite.Organizer.App.ImportWizard
{
    public enum ImportWizardPage
    {
        None,
        ChooseImportSource,
        SelectAddressBook,
        SelectCalendar,
        ChoosePstFolders,
        SelectTargetFolderForPstImport,
    }
}
