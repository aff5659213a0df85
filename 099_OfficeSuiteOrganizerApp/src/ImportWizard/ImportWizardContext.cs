/*
 * Mutable state the import wizard's pages share. The main view model copies ImportFolder,
 * ImportType and RedirectLayoutType out of it on completion and then replaces the whole object
 * with a fresh one.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.App.ImportWizard;

public class ImportWizardContext
{
    public ImportGroupType InitialImportGroupType { get; set; }
    public bool SkipFirstPage { get; set; }
    public ImportType ImportType { get; set; }
    public string SelectedFileName { get; set; }
    public AccountItem ImportFolder { get; set; }
    public IPstImportService PstImportService { get; set; }
    public MainLayoutType? RedirectLayoutType { get; set; }
}
