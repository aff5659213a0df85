/*
 * A file-menu entry that can't be selected; activating it runs the global Import command with
 * ImportGroupType.None.
 */
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

using MiraLor.Controls.FileMenuWindow.ViewModels;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;

internal class ImportFileMenuItem : NonSelectableFileMenuItem
{
    private const string ImportAutomationId = "FileMenuImportItem";
    /// <summary>
    /// nameof gives the key's name, not its translated text, and the base receives that key.
    /// </summary>
    private const string ImportTitleResourceKey = nameof(OfficeStrings.OSM_FileMenuImport);
    private readonly IGlobalCommands globalCommands;

    public ImportFileMenuItem(IGlobalCommands globalCommands)
        : base("Import", ImportAutomationId, ImportTitleResourceKey)
    {
        this.globalCommands = globalCommands;
    }

    /// <summary>
    /// Runs the shared Import command directly, with no import group chosen.
    /// </summary>
    protected override void OnActivate()
    {
        this.globalCommands.Import.Execute(ImportGroupType.None);
    }
}
