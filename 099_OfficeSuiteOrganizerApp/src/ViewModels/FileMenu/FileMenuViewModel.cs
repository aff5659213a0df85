/*
 * Adds a bindable SelectMenuRequest to the base file-menu window view model that activates a menu
 * by name.
 */
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class FileMenuViewModel : MiraLor.FileMenuWindowViewModel
{
    public FileMenuViewModel(MiraLor.Controls.FileMenuWindow.IFileMenuItemsFactory fileMenuItemsFactory, MiraLor.AppMode.IApplicationModeViewModel applicationMode, Prism.Events.IEventAggregator eventAggregator)
        : base(fileMenuItemsFactory, applicationMode, eventAggregator)
    { }

    /// <summary>
    /// Setting a non-null name activates that menu and null is ignored; reads always return "Info",
    /// whatever was set.
    /// </summary>
    public string SelectMenuRequest
    {
        set
        {
            if (value != null)
                ActivateFileMenu(value);
        }

        get => "Info";
    }
}
