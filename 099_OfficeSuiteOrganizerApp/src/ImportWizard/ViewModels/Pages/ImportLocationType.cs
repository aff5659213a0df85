using CommunityToolkit.Mvvm.Input;
using OfficeSuite.Organizer.App.ImportWizard.Dialogs;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Base;
using OfficeSuite.Organizer.Core.Definitions;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Elements;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    /// <summary>
    /// Import into the account root or into a folder the user picks.
    /// </summary>
    public enum ImportLocationType
    {
        AccountRootFolder,
        SpecificFolder
    }
}
