/*
 * Chooses whether an import goes into the account's root folder or into a specific folder.
 */
using CommunityToolkit.Mvvm.Input;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    public enum ImportLocationType
    {
        AccountRootFolder,
        SpecificFolder
    }
}
